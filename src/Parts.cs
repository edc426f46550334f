/*
 * Splits a text line into whitespace-separated tokens and gives index-based access to them, with
 * defaults. A standalone ";" token after the first position splits the line: tokens before it are
 * read with non-negative indexes, and the ";" and what follows with negative ones. The To* helpers
 * return the given default when a token is missing or does not parse in the current culture.
 */
using MathNet.Numerics.Statistics;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;

namespace Hydro.CommonBase
{
    public class Parts
    {
        public int Length { get { if (_parts != null) return _parts.Count;  else return -1; } }
        public int Count { get { if (_parts != null) return _parts.Count; else return -1; } }
        List<string> _parts = null;
        List<string> _parts_before = null;
        public Parts(string[] strings)
        {
            _parts = strings.ToList();
        }
        public Parts(string line)
        {
            var tmp = line.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Only a ";" at position 1 or later splits the line; at position 0, or when absent,
            // every token, including any ";", goes into _parts.
            var splitIndex = tmp.IndexOf(";");
            if (splitIndex > 0)
            {
                _parts = new List<string>();
                _parts_before = new List<string>();
                for (int i = 0; i < splitIndex; i++)
                {
                    _parts.Add(tmp[i]);
                }
                // Starts at splitIndex, so _parts_before[0] holds the ";" itself and the first
                // token after it is read as this[-1].
                for (int i = splitIndex ; i < tmp.Count; i++)
                {
                    _parts_before.Add(tmp[i]);
                }
            }
            else
            {
                _parts = new List<string>();
                _parts.AddRange(tmp);
            }
        }
        public string this[int index]
        {
            get
            {
                // For "a b ; c d", this[1] is "b", this[-1] is "c" and this[-2] is "d";
                // out-of-range indexes on either side give null.
                if (index < 0)
                {
                    index = Math.Abs(index); 
                    if (_parts_before != null && _parts_before.Count > index) return _parts_before[index];
                    else return null;
                }
                else
                {
                    if (_parts != null && _parts.Count > index) return _parts[index];
                    else return null;
                }
            }
            set
            {
                // Writes only into the tokens before ";", with no bounds check.
                _parts[index] = value;
            }
        }
        public float ToFloat(int index, float defaultValue)
        {
            float d;
            if (this[index] == null || !float.TryParse(this[index], out d))
            {
                d = defaultValue;
            }
            return d;
        }
        public int ToInt(int index, int defaultValue)
        {
            int d;
            if (this[index] == null || !int.TryParse(this[index], out d))
            {
                d = defaultValue;
            }
            return d;
        }
        public string ToString(int index, string defaultValue)
        {
            string d = defaultValue;
            if (this[index] != null)
            {
                return this[index];

            }
            return d;
        }
        public bool ToBool(int index, bool defaultValue)
        {
            bool d;
            if (this[index] == null || !bool.TryParse(this[index], out d))
            {
                d = defaultValue;
            }
            return d;
        }

    }
}
