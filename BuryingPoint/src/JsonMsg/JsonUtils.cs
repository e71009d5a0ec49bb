/*
 * Turns any object into JSON using Newtonsoft.Json's default settings.
 */
using Newtonsoft.Json;

namespace BuryingPoint.JsonMsg
{
    static class JsonUtils
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
