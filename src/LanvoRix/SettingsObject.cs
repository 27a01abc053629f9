using UnityEngine;
using System.Collections.Generic;

namespace LanvoRix
{
    ///<summary> Abstract base class for project settings that are baked in </summary>
    public abstract class SettingsObject<T> : ScriptableObject where T : SettingsObject<T>
    {
        const string SETTINGS_FOLDER = "Settings/Resources";
        const string ASSET_EXTENSION = ".asset";
    
        static T _instance;
    
        public PlatformDependentSettings platformDependent;
        
        public string GetSetting(string key, string defaultValue="")
        {
            // Null and empty both fall back to the default, with a warning.
            string result = platformDependent.GetSetting(key);
            if (string.IsNullOrEmpty(result))
            {
                Debug.LogWarning(string.Format("{0}: Returning default value ('{1}') for setting '{2}'.", GetType(), defaultValue, key));
                return defaultValue;
            }
            return result;
        }
    
        /// returns an instance of your actual class.
        public static T Instance
        {
            get
            {
                // this will construct, or get the already constructed .asset, based on your class name.
                string scriptName = typeof(T).Name;
                // Loads on every access. The asset must sit in a Resources folder and be named
                // exactly like the class.
                _instance = Resources.Load(scriptName) as T;
                                
                if (_instance == null)
                {
                    // Without an asset, a fresh in-memory instance is built with keys from
                    // GetKeys. It is not saved as an asset.
                    _instance = CreateInstance<T>();
                    _instance.platformDependent = new PlatformDependentSettings(_instance.GetKeys());
                }
                return _instance;
            }
        }
    
        public abstract List<string> GetKeys();
    }
}
