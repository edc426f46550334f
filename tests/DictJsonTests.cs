/*
 * Checks the dict class (keys, defaults, placeholders, Type keys and JSON text), the json and Json
 * converters with the CLR types they produce, the Get and ToDictionaryEx extensions, and the two
 * compressed-file helpers writing and reading one temp file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Hydro.CommonBase.Tests
{
    public class DictJsonTests
    {
        [Fact]
        public void Dict_keys_values_and_json_text()
        {
            var d = new dict();
            // SetKey returns true only when the key is new, and the second call still overwrites
            // the value with 2.5.
            Assert.True(d.SetKey("a", 1.5));
            Assert.False(d.SetKey("a", 2.5));
            d["b"] = "x";
            Assert.Equal(2.5, d.Get("a"));
            Assert.Equal("none", d.Get("zz", "none"));
            Assert.Equal(new[] { "a", "b" }, d.items().Select(t => t.Item1));
            // pop removes and returns the value, and a second pop of the same key gives null.
            Assert.Equal("x", d.pop("b"));
            Assert.Null(d.pop("b"));
            // ToString writes the remaining entries as JSON text.
            Assert.Equal("{\"a\":2.5}", d.ToString());
            var copy = new dict();
            copy.LoadFromString("{\"n\":3,\"s\":\"t\"}");
            // The stored value converts to double on assignment.
            double n = copy["n"];
            Assert.Equal(3, n);
            Assert.Equal(new[] { "n", "s" }, copy.keys());
        }

        [Fact]
        public void Dict_placeholders_for_missing_keys_and_indexes()
        {
            var d = new dict();
            // A missing key or index yields a placeholder dict flagged emptyCreate and adds
            // nothing, so d stays empty.
            dict missing = d["nothing"];
            Assert.True(missing.emptyCreate);
            Assert.False(d.Contains("nothing"));
            var third = (dict)d[2];
            Assert.True(third.emptyCreate);
            Assert.Empty(d);
            // A Type key is stored under its Name and kept in dic_Type; reading a Type never set
            // throws KeyNotFoundException.
            d[typeof(string)] = 1;
            Assert.Equal(1, d["String"]);
            Assert.Equal(typeof(string), d.dic_Type["String"]);
            Assert.Throws<KeyNotFoundException>(() => d[typeof(int)]);
            Assert.Throws<System.NullReferenceException>(() => d.LoadFromString("null"));
        }

        [Fact]
        public void Json_loads_dumps_and_typed_round_trip()
        {
            var loaded = (dict)json.loads("{\"a\":1,\"b\":{\"c\":[1,\"x\"]},\"d\":null}");
            // JSON integers load as long, arrays as List<object>, nested objects as dict, and null
            // as null.
            Assert.Equal(1L, loaded["a"]);
            Assert.Equal(new List<object> { 1L, "x" }, loaded["b"]["c"]);
            Assert.Null(loaded["d"]);
            Assert.Equal(new List<string> { "p", "q" }, json.loads("[\"p\",\"q\"]"));
            Assert.Equal("{\"a\":1,\"b\":{\"c\":[1,\"x\"]},\"d\":null}", json.dumps(loaded));
            // DRange survives a Json round trip, and 1..3 has Length 2.
            var range = Json.Deserialize<DRange>(Json.Serialize(new DRange(1, 3)));
            Assert.Equal(2, range.Length);
        }

        [Fact]
        public void Dictionary_helpers_Get_and_ToDictionaryEx()
        {
            var vars = new Dictionary<string, variable> { { "v", new variable { ID = 1 } } };
            Assert.Equal(1, vars.Get("v").ID);
            Assert.Null(vars.Get("w"));
            Assert.Null(((Dictionary<string, variable>)null).Get("v"));
            // Unlike Enumerable.ToDictionary, a duplicate key keeps the first element and throws
            // nothing.
            var firstWins = new[] { "a1", "b2", "a3" }.ToDictionaryEx(s => s[0], s => s);
            Assert.Equal("a1", firstWins['a']);
            Assert.Equal(2, firstWins.Count);
        }

        [Fact]
        public void Compressed_files_round_trip()
        {
            var data = new Dictionary<string, double> { { "a", 1.5 }, { "b", -2 } };
            var file = Path.GetTempFileName();
            Base64Helper.SaveCompressedBase64ToFile(data, file);
            Assert.Equal(data, Base64Helper.ReadCompressedBase64FromFile<Dictionary<string, double>>(file));
            // The second helper overwrites the same file, so each read sees only its own writer's
            // output.
            MessageCompressHelper.SaveCompressedBase64ToFile(data, file);
            Assert.Equal(data, MessageCompressHelper.ReadCompressedBase64FromFile<Dictionary<string, double>>(file));
        }
    }
}
