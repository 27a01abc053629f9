/*
 * Reads typed fields from a parsed JSONObject, returning the caller's default when the key is
 * absent or holds another JSON type, so callers can use the result without checking the value's
 * type first.
 */
using Boomlagoon.JSON;

namespace LanvoRix.QuanoTro
{
    public class JSONParse
    {
        public JSONParse()
        {
        }

        public static int IntField(JSONObject json, string key, int defaultValue)
        {
            JSONValue val = json.GetValue(key);

            // Only a JSON number counts as a match, so a string such as "5" under this key also
            // falls back to the default.
            if (val == null || val.Type != JSONValueType.Number) return defaultValue;

            // The cast truncates toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
            return (int) val.Number;
        }

        public static string StringField(JSONObject json, string key, string defaultValue)
        {
            JSONValue val = json.GetValue(key);

            if (val == null || val.Type != JSONValueType.String) return defaultValue;

            return val.Str;
        }

        public static double DoubleField(JSONObject json, string key, double defaultValue)
        {
            JSONValue val = json.GetValue(key);

            if (val == null || val.Type != JSONValueType.Number) return defaultValue;

            return val.Number;
        }

        public static long LongField(JSONObject json, string key, long defaultValue)
        {
            JSONValue val = json.GetValue(key);

            if (val == null || val.Type != JSONValueType.Number) return defaultValue;

            return (long) val.Number;
        }

        public static bool BoolField(JSONObject json, string key, bool defaultValue)
        {
            JSONValue val = json.GetValue(key);

            if (val == null || val.Type != JSONValueType.Boolean) return defaultValue;

            return val.Boolean;
        }
    }
}
