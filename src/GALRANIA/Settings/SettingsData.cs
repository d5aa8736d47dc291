/*
 * Base for each settings group: stores the shared SettingsCache handed in by SettingsLoader and
 * requires a LoadDefaults that resets the group's values.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace GALRANIA.Settings
{
public abstract class SettingsData
    {
        protected SettingsCache cache;
        
        public abstract void LoadDefaults();
        
        public SettingsData(SettingsCache cache)
        {
            this.cache = cache;
        }
    }
}
