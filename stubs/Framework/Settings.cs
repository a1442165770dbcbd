// Stand-in for the pendant framework: pendant settings. TpsFPSystemSettings reads the user
// settings (view level, task panel level) from the simulation settings file; FPQuickSetSysSettings
// keeps the quick-set settings for the run, shared by every instance, and starts again from its
// defaults when the settings file is reloaded.
using System;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Simulation;

namespace DRAVEVIO.Robotics.Tps.Settings
{
    public enum UASViewLevelTypes
    {
        Full,
        ReadOnly,
        Hide,
    }

    public enum TaskPanelSetting
    {
        AllEnabled,
        NormalOnly,
    }

    public class TpsFPSystemSettings
    {
        public TpsFPSystemSettings(string name)
        {
        }

        /// <summary>The value of a setting's attribute, or string.Empty when unset.</summary>
        public string GetProperty(string name, string attribute)
        {
            string key = null;
            if (name == "UASViewLevel" && attribute == "level")
                key = "viewlevel";
            else if (name == "TaskPanelSettings" && attribute == "level")
                key = "taskpanel";
            if (key == null)
                return string.Empty;
            return SimSettings.Get(key, string.Empty) ?? string.Empty;
        }
    }

    public class FPQuickSetSysSettings : IDisposable
    {
        private static readonly object _lock = new object();
        private static IncrementalModeType _incremental;
        private static string[] _mechUnitPanelList;

        static FPQuickSetSysSettings()
        {
            Reset();
            SimSettings.Reloaded += delegate { Reset(); };
        }

        private static void Reset()
        {
            lock (_lock)
            {
                _incremental = IncrementalModeType.Small;
                _mechUnitPanelList = null;
            }
        }

        public FPQuickSetSysSettings()
        {
        }

        public IncrementalModeType Incremental
        {
            get { lock (_lock) return _incremental; }
            set { lock (_lock) _incremental = value; }
        }

        /// <summary>True only when a saved panel order with exactly expectedCount names exists.</summary>
        public bool GetMechUnitPanelList(int expectedCount, out string[] names)
        {
            lock (_lock)
            {
                if (_mechUnitPanelList != null && _mechUnitPanelList.Length == expectedCount)
                {
                    names = (string[])_mechUnitPanelList.Clone();
                    return true;
                }
            }
            names = new string[0];
            return false;
        }

        public void StoreMechUnitPanelList(string[] names)
        {
            lock (_lock)
                _mechUnitPanelList = names == null ? null : (string[])names.Clone();
        }

        public void Dispose()
        {
        }
    }
}
