/*
 * Static registry helpers that return a default or false instead of letting an exception escape.
 * Save and get take a full key path including its root hive, while the delete methods work
 * relative to HKEY_CURRENT_USER. Integers are stored as strings and parsed back by the int
 * GetSetting overload.
 */
using System;

using Microsoft.Win32;

namespace QuaneRo
{
    public class RegEdit
    {
        /// <summary>
        /// Registry.SetValue creates the key if it is missing; failures are written to the console
        /// and reported as false.
        /// </summary>
        public static bool SaveSetting(string key, string name, object Value)
        {
            try
            {
                Registry.SetValue(key, name, Value);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Stores the number as a string value, so 42 is saved as "42" and read back through
        /// Int32.TryParse.
        /// </summary>
        public static bool SaveSetting(string key, string name, int Value)
        {
            try
            {
                Registry.SetValue(key, name, Value.ToString());
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Registry.GetValue returns null when the key itself is absent and defaultval only when
        /// the value name is missing, hence the null check; a non-string value fails the cast and
        /// also yields defaultval.
        /// </summary>
        public static string GetSetting(string key, string ValueName, string defaultval)
        {

            try
            {
                string aVal = (string)Registry.GetValue(key, ValueName, defaultval);

                if (aVal == null) aVal = defaultval;
                return aVal;
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
                return defaultval;
            }
        }

        public static int GetSetting(string key, string ValueName, int ndefaultval)
        {
            string aVal;
            int nVal = 0;

            try
            {
                // "42" returns 42, "abc" fails TryParse and returns ndefaultval, and a non-string
                // value fails the cast and lands in the catch.
                aVal = (string)Registry.GetValue(key, ValueName, ndefaultval.ToString());

                if (aVal == null) nVal = ndefaultval;
                else
                {
                    if (!Int32.TryParse(aVal, out nVal))
                    {
                        return ndefaultval;
                    }
                }

                return nVal;
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
                return ndefaultval;
            }
        }

        public static void DeleteCurrentUserSubKeyTree(string keyName)
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// DeleteSubKey fails when the key still has subkeys; that failure is swallowed, so the key
        /// stays, unlike with DeleteCurrentUserSubKeyTree.
        /// </summary>
        public static void DeleteCurrentUserKey(string keyName)
        {
            try
            {
                Registry.CurrentUser.DeleteSubKey(keyName);
            }
            catch
            {
            }
        }
        
        public static void DeleteCurrentUserSetting(string keyName, string value)
        {
            try
            {
                using (RegistryKey rkey = Registry.CurrentUser.OpenSubKey(keyName, true))
                {
                    if (rkey != null)
                    {
                        rkey.DeleteValue(value);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true when the key is absent, but false when the key exists without that value,
        /// since DeleteValue throws in that case.
        /// </summary>
        public static bool DeleteSetting(string key, string name)
        {
            try
            {
                // get the registry key, closed again at the end of the block
                using (RegistryKey nextKey = Registry.CurrentUser.OpenSubKey(key, true))
                {
                    // if main key exists, remove setting for current user
                    if (nextKey != null)
                        nextKey.DeleteValue(name);
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
                return false;
            }
        }

    }

}
