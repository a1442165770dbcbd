// Stand-in support: reads the one plain settings file that describes the simulated controller and
// pendant (units, tasks, options, rights, view level, starting mode and state). Not part of the
// project; both the controller and the pendant-framework stand-ins read their set-up from here.
using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Simulation
{
    /// <summary>
    /// "key = value" lines; '#' starts a comment; a key may stand on several lines.
    /// The file is controller.settings beside the program, or the file named by QUICKSET_CONTROLLER.
    /// </summary>
    public static class SimSettings
    {
        public const string EnvironmentVariable = "QUICKSET_CONTROLLER";
        private static List<KeyValuePair<string, string>> _lines;

        /// <summary>Raised after Load, so that the simulated state starts again from the new file.</summary>
        public static event EventHandler Reloaded;

        public static string DefaultPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (!string.IsNullOrEmpty(env))
                    return env;
                return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.settings");
            }
        }

        /// <summary>Reads the settings from a file (the default one when path is null).</summary>
        public static void Load(string path)
        {
            var lines = new List<KeyValuePair<string, string>>();
            foreach (string raw in File.ReadAllLines(path ?? DefaultPath))
            {
                string line = raw;
                int hash = line.IndexOf('#');
                if (hash >= 0)
                    line = line.Substring(0, hash);
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                lines.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim().ToLowerInvariant(), line.Substring(eq + 1).Trim()));
            }
            _lines = lines;
            Reloaded?.Invoke(null, EventArgs.Empty);
        }

        private static List<KeyValuePair<string, string>> Lines
        {
            get
            {
                if (_lines == null)
                    Load(null);
                return _lines;
            }
        }

        /// <summary>The value of the last line with this key, or fallback.</summary>
        public static string Get(string key, string fallback)
        {
            string value = fallback;
            foreach (var kv in Lines)
                if (kv.Key == key.ToLowerInvariant())
                    value = kv.Value;
            return value;
        }

        /// <summary>The values of every line with this key, each split at commas into trimmed fields.</summary>
        public static List<string[]> GetAll(string key)
        {
            var result = new List<string[]>();
            foreach (var kv in Lines)
                if (kv.Key == key.ToLowerInvariant())
                    result.Add(SplitList(kv.Value));
            return result;
        }

        /// <summary>One line's comma-separated value as a list (empty when the key is missing).</summary>
        public static string[] GetList(string key)
        {
            return SplitList(Get(key, string.Empty));
        }

        private static string[] SplitList(string value)
        {
            var fields = new List<string>();
            foreach (string f in value.Split(','))
                if (f.Trim().Length > 0)
                    fields.Add(f.Trim());
            return fields.ToArray();
        }
    }
}
