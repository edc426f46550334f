/*
 * Thin wrapper over Newtonsoft.Json's JsonConvert, using default settings both ways.
 */
using Newtonsoft.Json;

namespace Hydro.CommonBase
{
    public class Json
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
