/*
 * Looks up a variable by key, giving null when the dictionary itself is null or lacks the key.
 */
using System.Collections.Generic;

namespace Hydro.CommonBase
{
	public static class DictionaryEx
	{
        public static variable Get(this Dictionary<string, variable> dict, string key)
        {
			if (dict != null && dict.ContainsKey(key))
				return dict[key];
			return null;
		}

	}
}
