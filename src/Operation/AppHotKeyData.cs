/*
 * Caches hotkeys by type in dicHotKey and mirrors each save or clear to the local database.
 * LoadLocalData replaces the cache from the database, and an unknown type reads back as a fresh
 * None/None key that is not stored. SaveOrUpdateHotKey chooses update or insert by whether the
 * type is already cached, so the cache must be loaded first.
 */
using LorroRix.Local;
using LorroRix.Model;
using System;
using System.Collections.Generic;
using LorroRix.Common;

namespace LorroRix.Operation {
	public class AppHotKeyData {
		private LocalDb localDb = new LocalDb();
		public Dictionary<int, ModelHotKey> dicHotKey = new Dictionary<int, ModelHotKey>();

		public void LoadLocalData() {
			dicHotKey.Clear();
			localDb.THotKey.GetHotKeyList(out dicHotKey);
		}
		public ModelHotKey GetHotKeyByType(int type) {
			if (dicHotKey.ContainsKey(type)) {
				return dicHotKey[type];
			}
			return GetDefaultHotKey(type);
		}

		private ModelHotKey GetDefaultHotKey(int type) {
			var item = new ModelHotKey {
				Type = type,
				ControlKey = (int)System.Windows.Input.ModifierKeys.None,
				FuncKey = (int)System.Windows.Input.Key.None,
			};
			return item;
		}
		public ModelHotKey GetNewHotKey(int type, int controKey, int funcKey) {
			var item = new ModelHotKey {
				Type = type,
				ControlKey = controKey,
				FuncKey = funcKey
			};
			return item;
		}

		public void SaveOrUpdateHotKey(ModelHotKey item) {
			if (dicHotKey.ContainsKey(item.Type)) {
				localDb.THotKey.UpdateHotKey(item);
				dicHotKey[item.Type] = item;
			} else {
				localDb.THotKey.CreateHotKey(item);
				dicHotKey.Add(item.Type, item);
			}
		}

		/// <summary>
		/// Only a type present in the cache is deleted; other types are ignored.
		/// </summary>
		public void ClearHotKey(ModelHotKey item) {
			if (dicHotKey.ContainsKey(item.Type)) {
				localDb.THotKey.DeleteHotKey(item);
				dicHotKey.Remove(item.Type);
			}
		}
	}
}
