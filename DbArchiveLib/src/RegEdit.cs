/*
 * Reads and writes registry values by full key path through Microsoft.Win32.Registry, printing
 * every exception instead of throwing it. Integers are stored as text and parsed back when read,
 * so the int overloads of SaveSetting and GetSetting work as a pair.
 */
using System;
using Microsoft.Win32;

namespace DbArchiveLib
{
    public class RegEdit
    {
        public static void SaveSetting(string key, string name, object Value)
        {
            try
            {
                Registry.SetValue(key, name, Value);
            }
            catch (Exception exc)
            {
                Console.WriteLine("The process failed: {0}", exc.ToString());
            }
        }

        /// <summary>
        /// Storing the int as text lets the int GetSetting parse it back; for example, 3 is saved
        /// as "3".
        /// </summary>
        public static void SaveSetting(string key, string name, int Value) {
            try
            {
                Registry.SetValue(key, name, Value.ToString());
            }
            catch (Exception exc)
            {
                Console.WriteLine("The process failed: {0}", exc.ToString());
            }
        }

        public static string GetSetting(string key, string ValueName, string defaultval)
        {
            try
            {
                // Registry.GetValue returns null when the key itself is missing, which gives an
                // empty string here rather than defaultval; a missing value name gives defaultval.
                string val = (string) (Registry.GetValue(key, ValueName, defaultval));
                if (val == null) val = "";
                return val;
            }
            catch (Exception exc)
            {
                Console.WriteLine("The process failed: {0}", exc.ToString());
                return defaultval;
            }
        }

        public static int GetSetting(string key, string ValueName, int ndefaultval) {
            String strreg;
            int nval = 0;
            try
            {
                // A value stored as a non-string type fails this cast and reaches the catch, which
                // returns the default.
                strreg = (string)(Registry.GetValue(key, ValueName, ndefaultval.ToString()));
                if (strreg == null) nval = ndefaultval;
                else
                {
                    // Text that is not an integer, such as "abc", falls back to the default, while
                    // "12" returns 12.
                    if (!Int32.TryParse(strreg, out nval))
                        return ndefaultval;
                    
                }
                return nval;
            }
            catch (Exception exc)
            {
                Console.WriteLine("The process failed: {0}", exc.ToString());
                return ndefaultval;
            }
        }
    }
}
