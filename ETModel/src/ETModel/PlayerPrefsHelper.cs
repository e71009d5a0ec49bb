/*
 * Stores lists of strings in ObscuredPrefs as one comma-joined string under a key, and reads them
 * back by splitting on commas. Add and Remove load the whole list, change it, and write it all
 * back; Add skips a value that is already present. An item that itself contains a comma comes back
 * as two items.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace ETModel
{
    public static class PlayerPrefsHelper
	{
		/// <summary>
		/// Null args or a missing key leave the stored value untouched; empty args store an empty
		/// list. TrimEnd also drops trailing empty items.
		/// </summary>
		public static void SaveStringArrayToPlayerPrefs (string key, params string[] args){
			if (args == null || string.IsNullOrEmpty(key))
				return;
			
			StringBuilder sb = new StringBuilder ();
			foreach (var item in args) {
				sb.Append (item).Append( ',');
			}
			// For example, "a" and "b" build "a,b,", which is trimmed to "a,b".
			string final = sb.ToString ().TrimEnd (new char[]{ ',' });
			ObscuredPrefs.SetString (key, final);
		}

		public static List<string> GetStringListFromPlayerPrefs (string key)
		{
			string[] stringArray = GetStringArrayFromPlayerPrefs(key);
			if (stringArray == null)
			{
				return null;
			}
			return stringArray.ToList();
		}

		public static string[] GetStringArrayFromPlayerPrefs (string key)
		{
			if( string.IsNullOrEmpty(key) )
				return null;

			string value = ObscuredPrefs.GetString (key);
			// An empty stored value gives an empty array rather than an array holding one empty
			// string.
			return value.Length == 0 ? new string[0] : value.Split (new char[]{ ',' });
		}

		public static bool IsContainsValueFromPlayerPrefs( string key, string value ){
			if (string.IsNullOrEmpty(key))
				return false;
			
			string[] queue = GetStringArrayFromPlayerPrefs (key);
			// The key has already been checked as non-empty, so GetStringArrayFromPlayerPrefs
			// returns an array here and not null.
			foreach (var item in queue) {
				if( item.CompareTo(value) == 0	)
					return true;
			}
			return false;
		}

		public static void RemoveStringFromPlayerPrefs( string key, string remove ){
            if ( string.IsNullOrEmpty(key) || string.IsNullOrEmpty(remove))
				return;
			
            List<string> strList = GetStringListFromPlayerPrefs (key);
            // List.Remove drops only the first match, and the list is saved only when it actually
            // changed.
            if (strList.Contains(remove))
            {
                strList.Remove(remove);
                SaveStringArrayToPlayerPrefs (key, strList.ToArray());
            }
		}

        public static void AddStringToPlayerPrefs( string key, string add )
        {
            if ( string.IsNullOrEmpty(key) || string.IsNullOrEmpty(add))
            {
                return;
            }
            List<string> strList = GetStringListFromPlayerPrefs (key);
            // Appends only new values, so each item is stored at most once through this method.
            if (!strList.Contains(add))
            {
                strList.Add(add);
                SaveStringArrayToPlayerPrefs(key, strList.ToArray());
            }
        }
    }
}
