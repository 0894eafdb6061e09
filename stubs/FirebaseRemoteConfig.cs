// Stand-in for Google's Firebase Remote Config client (Firebase.RemoteConfig). The server's values are the JSON
// object in the file that the REMOTE_CONFIG_FILE setting names; a fetch faults when it is unset or unreadable.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        private static IDictionary<string, object> defaults = new Dictionary<string, object>();
        private static IDictionary<string, object> fetched;
        private static IDictionary<string, object> active = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = values;
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            return Task.Run(() =>
            {
                string file = Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE");
                if (string.IsNullOrEmpty(file)) throw new InvalidOperationException("REMOTE_CONFIG_FILE is not set");
                fetched = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file));
            });
        }

        /// <summary>Makes the last fetched values active; false when nothing new was fetched.</summary>
        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue(active.TryGetValue(key, out object value) || defaults.TryGetValue(key, out value) ? value : null);
        }
    }

    public struct ConfigValue
    {
        private readonly object value;

        public ConfigValue(object value)
        {
            this.value = value;
        }

        public long LongValue => Convert.ToInt64(value, CultureInfo.InvariantCulture);
        public double DoubleValue => Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }
}
