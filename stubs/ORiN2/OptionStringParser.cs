// Stand-in for the CAO engine's option string parser (ORiN2.CAO.Provider.Utility), with the
// members the provider calls.
using System;
using System.Collections.Generic;

namespace ORiN2.CAO.Provider.Utility
{
    /// <summary>
    /// Splits an option string such as "Conn=eth:127.0.0.1, CPUType=S71200" into items
    /// "Key=Value" separated by commas. Keys and values are trimmed, the value is all after the
    /// first "=", keys match ignoring case, and a repeated key keeps its last value.
    /// </summary>
    public class OptionStringParser
    {
        private readonly Dictionary<string, string> _options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionStringParser(string option)
        {
            if (string.IsNullOrEmpty(option))
            {
                return;
            }
            foreach (string item in option.Split(','))
            {
                string[] pair = item.Split(new char[] { '=' }, 2);
                string key = pair[0].Trim();
                if (key.Length > 0)
                {
                    _options[key] = (pair.Length > 1) ? pair[1].Trim() : "";
                }
            }
        }

        public bool ContainsKey(string key)
        {
            return _options.ContainsKey(key);
        }

        /// <summary>
        /// Returns the value of the key, or null when the option string does not hold it.
        /// </summary>
        public string GetOption(string key)
        {
            string value;
            return _options.TryGetValue(key, out value) ? value : null;
        }

        public string this[string key]
        {
            get { return GetOption(key); }
        }
    }
}
