/*
 * Deserializes JSON with Json.NET into a reference type, and returns null for null input instead
 * of calling the deserializer.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    using Newtonsoft.Json;

    public static class JsonExtensions
    {
        public static T JsonToObject<T>(this string parameter)
            where T : class
        {
            if (parameter == null)
                return null;

            return JsonConvert.DeserializeObject<T>(parameter) ?? default(T);
        }
    }
}
