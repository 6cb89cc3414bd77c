using System;
using System.Collections.Generic;

namespace FenviNia {
	internal class RegistryEntry {
		internal string Key;

		protected RegistryEntry(Type _strenum_type, string _id) {
			Dictionary<string, RegistryEntry> dictionary;
			if (RegistryEntry.registry.ContainsKey(_strenum_type)) {
				dictionary = RegistryEntry.registry[_strenum_type];
			} else {
				dictionary = new Dictionary<string, RegistryEntry>();
				RegistryEntry.registry.Add(_strenum_type, dictionary);
			}
			Key = _id;
			dictionary.Add(_id, this);
		}

		internal static RegistryEntry FindEntry(Type _strenum_type, string _id) {
			return RegistryEntry.registry[_strenum_type][_id];
		}

		protected static Dictionary<Type, Dictionary<string, RegistryEntry>> registry = new Dictionary<Type, Dictionary<string, RegistryEntry>>();
	}
}
