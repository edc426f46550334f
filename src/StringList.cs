/*
 * Keeps strings in order in a list and attaches an object to each through a dictionary keyed by
 * the same string, so every positional lookup goes from list position to string to object. Only
 * the enumerable constructor makes strings unique; Add and SetText accept repeats, which then
 * share one dictionary entry. The other classes are plain data holders: a concurrent map from
 * ulong keys to doubles, a UID/value pair, min/max bounds with an ID, and named groupings of
 * variables and value settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Hydro.CommonBase
{
    public class TStringList
    {
        public TStringList()
        {

        }

        /// <summary>
        /// Null items become the empty string, and a text already taken gets 1, 2, … appended until
        /// it is free: a, a, a become a, a1, a2, and two nulls become "" and "1".
        /// </summary>
        public TStringList(IEnumerable<object> list)
        {
            foreach (var obj in list)
            {
                string s = "";
                if (obj != null) s = obj.ToString();
                string sUnique = s;
                int cnt = 1;
                while (_objectDict.ContainsKey(sUnique))
                {
                    sUnique = s + (cnt++).ToString();
                }
                _list.Add(sUnique);
                _objectDict.Add(sUnique, obj);
            }

        }

        List<string> _list = new List<string>();
        Dictionary<string, object> _objectDict = new Dictionary<string, object>();

        /// <summary>
        /// Returns the live dictionary, so edits through it change this list's objects but not its
        /// order or Count.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return _objectDict;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// There is no uniqueness check: adding an existing string appends another position but
        /// overwrites the shared object, so both positions then return obj.
        /// </summary>
        public void Add(string s, object obj = null)
        {
            _list.Add(s);
            _objectDict[s] = obj;
        }

        public void Remove(int index)
        {
            _objectDict.Remove(_list[index]);
            _list.RemoveAt(index);
        }

        public object Objects(int index)
        {
            return _objectDict[_list[index]];
        }

        public void SetText(string text)
        {
            _list.Clear();
            _objectDict.Clear();
            // Splits on the platform newline and drops blank lines; each line gets a null object.
            var splits = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var split in splits)
            {
                _list.Add(split);
                _objectDict[split] = null;
            }
        }

        public void Free()
        {
            _list.Clear();
            _objectDict.Clear();
        }

        public void Clear()
        {
            Free();
        }

        public TStringList Values
        {
            get
            {
                // The copy's strings are the objects' texts, made unique by the enumerable
                // constructor, and its objects are the same instances.
                List<object> objList = new List<object>();
                foreach (var s in _list)
                {
                    objList.Add(_objectDict[s]);
                }

                return new TStringList(objList);
            }
        }

        public object this[int index]
        {
            get
            {
                return _objectDict[_list[index]];
            }
            set { _objectDict[_list[index]] = value; }
        }

        /// <summary>
        /// Copies strings only, so every object in this list becomes null.
        /// </summary>
        public void Assign(TStringList sourceList)
        {
            this.Clear();
            foreach (var s in sourceList._list)
            {
                this.Add(s, null);
            }
        }
    }

    [Serializable()]
    public class SaveDict : System.Collections.Concurrent.ConcurrentDictionary<ulong, double>
    {
        public SaveDict() { }

        public SaveDict(IEnumerable<KeyValuePair<ulong, double>> list)
            : base(list)
        {
        }
    }

    public class uvalue
    {
        public int UID;
        public double value;

        public uvalue(int UID, double value)
        {
            this.UID = UID;
            this.value = value;
        }
    }

    [Serializable()]
    public class UvalueSetting
    {
        public double Min;
        public double Max;
        public long ID;

        public UvalueSetting(long uID, double min, double max)
        {
            this.ID = uID;
            this.Min = min;
            this.Max = max;
        }

    }

    public class USetting
    {
        public string Name;
        public int ID;
        public List<Ivariable> VSet;
        public List<UvalueSetting> UList;
        public float TotalDemand;
    }

    public class vSet
    {
        public string Name;
        public string Tag;
        public List<string> IDs;
        public int ID;
        public string defaultExpress;
        public string IndicatorType;//指标类型
        public string ObjectType;


        public bool isNode = true;
    }
}
