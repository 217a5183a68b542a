/*
 * Turns a JSON string into an object of the type given as T, using Newtonsoft.Json's default
 * settings.
 */
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Converters {
    class JsonParseConvert {
        public JsonParseConvert() {
            
        }
    }

    public static class JsonParseConvert<T> {
        public static T Parse(string jsonString) {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
