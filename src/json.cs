using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Hydro.CommonBase
{
    public class json
    {
        /// <summary>
        /// A JSON object becomes a dict; anything else that fails falls back to parsing a list of
        /// strings, which throws in its turn if that also fails.
        /// </summary>
        public static object loads(string s)
        {
            try
            {
                return JObjectExtensions.Todict(JsonConvert.DeserializeObject<JObject>(s));
            }
            catch
            {
                return JsonConvert.DeserializeObject<List<string>>(s);
            }

        }
        /// <summary>
        /// The catch repeats the same call, so any failure is thrown a second time from there.
        /// </summary>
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

}
