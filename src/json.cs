/*
 * Converts between JSON text and dict objects with Newtonsoft.Json. loads first reads the text as
 * a JSON object and turns it into a dict through Todict, whose ToPlain helper recurses into nested
 * objects and arrays. If that fails, loads reads the text as a list of strings instead.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Hydro.CommonBase
{
    public class json
    {
        public static object loads(string s)
        {
            try
            {
                return JObjectExtensions.Todict(JsonConvert.DeserializeObject<JObject>(s));
            }
            catch
            {
                // Any failure of the object parse lands here, including text whose top level is an
                // array; if this parse fails too, its exception propagates.
                return JsonConvert.DeserializeObject<List<string>>(s);
            }

        }
        public static string dumps(object s)
        {
            try
            {
                return JsonConvert.SerializeObject(s);

            }
            catch
            {
                return JsonConvert.SerializeObject(s);
            }
        }
    }

    public static class JObjectExtensions
    {
        /// <summary>
        /// Nested objects become dicts and arrays lists; every other token gives its plain value.
        /// </summary>
        public static dict Todict(this JObject obj)
        {
            var d = new dict();
            foreach (var property in obj.Properties())
                d[property.Name] = ToPlain(property.Value);
            return d;
        }

        static object ToPlain(JToken token)
        {
            if (token is JObject obj) return obj.Todict();
            if (token is JArray array) return array.Select(ToPlain).ToList();
            // Any remaining token is taken to be a JValue, whose Value is the plain number,
            // string, boolean or null.
            return ((JValue)token).Value;
        }
    }
}
