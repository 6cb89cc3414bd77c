/*
 * Keeps a static two-level registry, by type and then by key, that each new entry joins from its
 * constructor. FindEntry uses it to map a stored key back to its entry.
 */
using System;
using System.Collections.Generic;

namespace FenviNia {
	internal class RegistryEntry {
		internal string Key;

		protected RegistryEntry(Type enumType, string key) {
			Dictionary<string, RegistryEntry> dictionary;
			if (RegistryEntry.registry.ContainsKey(enumType)) {
				dictionary = RegistryEntry.registry[enumType];
			} else {
				dictionary = new Dictionary<string, RegistryEntry>();
				RegistryEntry.registry.Add(enumType, dictionary);
			}
			Key = key;
			// A duplicate key for the same type throws, and FindEntry throws for an unknown type
			// or key.
			dictionary.Add(key, this);
		}

		internal static RegistryEntry FindEntry(Type enumType, string key) {
			return RegistryEntry.registry[enumType][key];
		}

		protected static Dictionary<Type, Dictionary<string, RegistryEntry>> registry = new Dictionary<Type, Dictionary<string, RegistryEntry>>();
	}
}
