/*
 * Provides a string-keyed dictionary of dynamic values with Python-style helpers such as Get, pop,
 * items, keys and values, plus JSON loading and export to a table. Reads through the string
 * indexer never throw on a missing key. Instead they return a fresh empty dict with emptyCreate
 * set, so chained lookups can continue. A separate list, reached through the int indexer, grows on
 * demand with such placeholders and is kept apart from the key-value entries. Values set by Type
 * are filed under the type's short name, and the Type itself is recorded in dic_Type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.CSharp.RuntimeBinder;
using System.Security.Policy;
using System.Timers;
using Newtonsoft.Json;

namespace Hydro.CommonBase
{

    [Serializable]
    public class dict : Dictionary<string, dynamic>
    {
        public dict dic_Type;
        DateTime 发送计时;
        public bool emptyCreate = false;
        public double confidence;
        public string methodName;
        public dict args;
        public string current_arg;
        List<dict> _list = null;
        string msgList = "";
        Timer timer = new Timer();
        public dict() : base() { }
        public dict(int capacity) : base(capacity) { }
        public dict(IEqualityComparer<string> comparer) : base(comparer) { }
        public dict(IDictionary<string, object> dictionary) : base(dictionary) { }
        public dict(int capacity, IEqualityComparer<string> comparer) : base(capacity, comparer) { }
        public dict(IDictionary<string, object> dictionary, IEqualityComparer<string> comparer) : base(dictionary, comparer) { }
        /// <summary>
        /// Restores Value from the "Test_Value" entry that GetObjectData writes, so both must use
        /// the same name; fields such as confidence or args are not written to this serialized
        /// state.
        /// </summary>
        protected dict(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Value = info.GetBoolean("Test_Value");
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Test_Value", this.Value);
        }
        public bool Value { get; set; }

        /// <summary>
        /// Returns true when the key was added and false when an existing value was replaced.
        /// </summary>
        public bool SetKey(string key, object Value)
        {
            // 设置指定key的值
            // 如果没有如此的key，就新建一个
            // 返回指示是否是新建的键的布尔值
            if (Contains(key))
            {
                this[key] = Value;
                return false;
            }
            else
            {
                this.Add(key, Value);
                return true;
            }
        }

        public string[] GetKeys()
        {
            return Keys.ToArray();
        }

        /// <summary>
        /// Returns a snapshot of the pairs in the dictionary's enumeration order; later changes to
        /// the dictionary do not affect the list.
        /// </summary>
        public List<TempForEnum> items()
        {
            List<TempForEnum> tem = new List<TempForEnum>();
            foreach (var d in this)
            {
                tem.Add(new TempForEnum(d.Key, d.Value));
            }
            return tem;
        }

        /// <summary>
        /// Every key must be present; an empty array gives true.
        /// </summary>
        public bool Contains(string[] keys)
        {
            foreach (var key in keys)
                if (Contains(key) == false)
                    return false;
            return true;
        }

        public bool Contains(string key)
        {
            return ContainsKey(key);
        }

        /// <summary>
        /// Only the key of the pair is checked and its value is ignored, as in Get, pop and Remove
        /// when they take a pair.
        /// </summary>
        public bool Contains(KeyValuePair<string, object> key)
        {
            return ContainsKey(key.Key);
        }

        public object Get(string key, object @default = null)
        {
            if (Contains(key))
                return this[key];
            else
                return @default;
        }

        public object Get(KeyValuePair<string, object> key, object @default = null)
        {
            if (Contains(key))
                return this[key];
            else
                return @default;
        }

        /// <summary>
        /// Returns the stored value and removes the key; a missing key returns the default and
        /// leaves the dictionary unchanged.
        /// </summary>
        public object pop(string key, object @default = null)
        {
            if (Contains(key))
            {
                var a = this[key];
                Remove(key);
                return a;
            }
            else
                return @default;
        }

        public object pop(KeyValuePair<string, object> key, object @default = null)
        {
            if (Contains(key))
            {
                var a = this[key];
                Remove(key);
                return a;
            }
            else
                return @default;
        }

        /// <summary>
        /// Forwards to the string indexer, so a missing key also yields an empty placeholder dict
        /// here.
        /// </summary>
        new public object this[KeyValuePair<string, object> key]
        {
            get
            {
                return this[key.Key];
            }
            set
            {
                this[key.Key] = value;
            }
        }

        public new dynamic this[string key]
        {
            get
            {
                if (ContainsKey(key))
                    return base[key];
                else
                {

                    // The placeholder is not stored, so the dictionary stays unchanged and each
                    // later read of the same missing key produces a different empty dict.
                    var t = new dict();
                    t.emptyCreate = true;
                    return t;
                }
            }
            set
            {
                if (ContainsKey(key))
                    base[key] = value;
                else
                    Add(key, value);


            }
        }

        public object this[Type key_Type]
        {
            get
            {
                // Unlike the string indexer, reading a missing type name goes through the base
                // indexer and throws KeyNotFoundException.
                return base[key_Type.Name];

            }
            set
            {
                // Keys use Type.Name without the namespace, so two types with the same short name
                // share one entry.
                if (ContainsKey(key_Type.Name))
                    base[key_Type.Name] = value;
                else
                { this.Add(key_Type.Name, value);
                    // dic_Type is created on first use, and it records the Type only when that
                    // name is first added.
                    if (this.dic_Type == null)
                        this.dic_Type = new dict();
                    if(!dic_Type.ContainsKey(key_Type.Name))
                      this.dic_Type.Add(key_Type.Name, key_Type);
                }

            }
        }

        public new object this[int index]
        {
            get
            {
                if (_list == null)
                    _list = new List<dict>();
                // Any index at or past the end pads the list with placeholder dicts up to that
                // index. For example, on an empty list, index 2 adds three placeholders and
                // returns the third. A negative index skips the padding and fails on the list
                // access.
                if (_list.Count <= index)
                {
                    var old_index = _list.Count;
                    for (int i = old_index; i <= index; i++)
                    {
                        var t = new dict();
                        t.emptyCreate = true;
                        _list.Add(t);
                    }
                }
                return _list[index];

            }
            set
            {
                if (_list == null)
                    _list = new List<dict>();
                if (_list.Count <= index)
                {
                    var old_index = _list.Count;
                    for (int i = old_index; i <= index; i++)
                    {
                        var t = new dict();
                        t.emptyCreate = true;
                        _list.Add(t);
                    }
                }
                // The assigned value must be a dict, or the cast throws InvalidCastException;
                // padding happens before the cast, so the list can still grow when the cast fails.
                _list[index] = (dict)value;

            }
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public void LoadFromString(string s)
        {
            // Parsing happens before Clear, so invalid JSON throws and leaves the current contents
            // in place.
            var cont = JsonConvert.DeserializeObject<dict>(s);
            this.Clear();
            foreach (var d in cont)
            {
                this[d.Key] = d.Value;
            }

        }

        public void ExportToExcel()
        {
            DataTable dTable = new DataTable();
            dTable.Columns.Add("Key");
            // Each value must convert to double for this typed column, or adding its row throws.
            dTable.Columns.Add("Value",typeof(double));     //建议先给列设置类型
            foreach (var t in this)
            {
                dTable.Rows.Add(t.Key, t.Value);
            }
            ExcelExport.DtToExcel(dTable, "", null, true);

        }
        public dict ctx { get
            {
                return this;
            }
        }
        public bool Remove(KeyValuePair<string, object> key)
        {
            return base.Remove(key.Key);
        }

        /// <summary>
        /// keys() and values() return copies, so the dictionary can be changed while iterating over
        /// them.
        /// </summary>
        public List<string> keys()
        {

            return this.Keys.ToList();
        }

        public List<object> values()
        {
            return Values.ToList();
        }

        public string msg
        {
            get
            {
                // Reads the "message" entry: a missing key gives null, and a value that is not a
                // string makes the cast throw.
                return (string)Get("message", null);
            }
        }
        public string msg_text
        {
            get
            {
                // Reads the same "message" entry as msg.
                return (string)Get("message", null);
            }
        }

        public string current_arg_text
        {
            get
            {
                return (string)Get("current_arg_text", null);
            }
        }

        public dict(double confidence, string methodName, string current_arg = "", dict args = null)
        {
            this.confidence = confidence;
            this.methodName = methodName;
            this.args = args;
            this.current_arg = current_arg;
        }
    }

    /// <summary>
    /// Holds one key-value pair as returned by items(), with Item1 as the key and Item2 as the
    /// value.
    /// </summary>
    public class TempForEnum
    {
        public string Item1;
        public object Item2;
        public TempForEnum(string key, object value)
        {
            Item1 = key;
            Item2 = value;
        }
    }

}
