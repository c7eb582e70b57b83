/*
 * Builds an in-memory table of collection items keyed by item key, plus a map from column label to
 * that column's position in each item's data array. It answers lookups by key or by label value.
 * Load must finish as a coroutine before any lookup: labels load first, then items. Both come from
 * the collection sheet while useGoogleSheets holds, and otherwise from local response data.
 * Unknown labels and unknown keys throw. DataManager's unlockManager is consulted only by the two
 * print methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using box.GameData;
using UnityEngine;

namespace RenraVio
{
	public class CollectionManager
	{
		[Serializable]
		private class LabelEntry
		{
			public string key;
			public int index;
		}

		[Serializable]
		private class CollectionLabelsData
		{
			public LabelEntry[] labels;
		}

		[Serializable]
		private class CollectionItemsData
		{
			public CollectionItem[] items;
		}

		/// <summary>
		/// Stays null until LoadLabels runs, so Load must complete before any label-based lookup.
		/// </summary>
		private Dictionary<string, int> collectionLabels;
		private Dictionary<string, CollectionItem> collectionItems = new Dictionary<string, CollectionItem>();

		public CollectionManager() {}

		public IEnumerator Load()
		{
			yield return LoadLabels();
			yield return LoadItems();
		}

		private IEnumerator LoadLabels()
		{
			CollectionLabelsData labelsData;

			if (MonoSingleton<ConfigManager>.I.appConfig.useGoogleSheets)
			{
				// build labels from sheet row
				List<string> sheetLabels = MonoSingleton<SheetDataManager>.I.CollectionSheet.GetLabelRow();
				labelsData = new CollectionLabelsData();
				// The first label cell is skipped, shifting indices down by one. For a label row
				// [k, a, b], a gets index 0 and b gets index 1. This matches item data, which also
				// drops its first cell. An empty label row gives a negative array size and throws.
				labelsData.labels = new LabelEntry[sheetLabels.Count - 1];
				for (int i = 1; i < sheetLabels.Count; i++) // Note: start from 1, since the first element is always ignored
				{
					string key = sheetLabels[i];
					labelsData.labels[i - 1] = new LabelEntry() {index = i - 1, key = key};
				}
			}
			else
			{
				ResponseWrapper<CollectionLabelsData> response = new ResponseWrapper<CollectionLabelsData>();
				yield return Singleton<DataManager>.I.LoadResponse("labels", response, false);
				labelsData = response.content;
			}
			
			collectionLabels = new Dictionary<string, int>();
			foreach (LabelEntry entry in labelsData.labels)
			{
				// Add throws on a duplicate key, so the labels in the row must be distinct.
				collectionLabels.Add(entry.key, entry.index);
			}
		}

		private IEnumerator LoadItems()
		{
			CollectionItemsData itemsData;

			if (MonoSingleton<ConfigManager>.I.appConfig.useGoogleSheets)
			{
				// build collections from sheet rows
				box.SheetInterface collectionSheet = MonoSingleton<SheetDataManager>.I.CollectionSheet;
				int nItems = collectionSheet.ValueRowsNumber;
				itemsData = new CollectionItemsData();
				itemsData.items = new CollectionItem[nItems];
				for (int i = 0; i < nItems; i++)
				{
					List<string> itemData = collectionSheet.GetValueRow(i);
					// Column 0 becomes the item key and the remaining cells become its data,
					// aligned with the label indices above. For example, row [A, x, y] gives key A
					// and data [x, y].
					CollectionItem itemEntry = new CollectionItem(itemData[0], itemData.GetRange(1, itemData.Count - 1).ToArray());
					itemsData.items[i] = itemEntry;
				}
			}
			else
			{
				ResponseWrapper<CollectionItemsData> response = new ResponseWrapper<CollectionItemsData>();
				yield return Singleton<DataManager>.I.LoadResponse("collection", response, false);
				itemsData = response.content;
			}

		
			// Clear lets a repeated Load replace the collection, but Add still throws if two rows
			// share a key.
			collectionItems.Clear();
			foreach (CollectionItem item in itemsData.items)
			{
				collectionItems.Add(item.key, item);
			}
		}

		public IEnumerable<CollectionItem> Items
		{
			// Yields lazily from the dictionary, so changing collectionItems during an enumeration
			// throws.
			get { foreach (CollectionItem item in collectionItems.Values) yield return item; }
		}

		public CollectionItem GetItem(string itemKey)
		{
			if (!collectionItems.ContainsKey(itemKey)) throw new Exception("No key '" + itemKey + "' could be found in the collection.");
			return collectionItems[itemKey];
		}

		public bool HasItem(string itemKey)
		{
			return collectionItems.ContainsKey(itemKey);
		}

		private void AddItem(string itemKey, string[] data)
		{
			collectionItems[itemKey] = new CollectionItem(itemKey, data);
		}

		private string GetLabelValue(string label, string itemKey)
		{
			return GetItem(itemKey).data[LabelToIndex(label)];
		}

		public string GetLabelValue(string label, CollectionItem item)
		{
			int index = LabelToIndex(label);
			// A row shorter than the label list returns an empty string here.
			// GetItemsWithLabelValue and the private overload index directly instead.
			if (index >= item.data.Length) return string.Empty;
			return item.data[index];
		}

		public CollectionItem GetFirstItemWithLabelValue(string label, string value)
		{
			// Gives null when no item has the value.
			return GetItemsWithLabelValue(label, value).FirstOrDefault();
		}

		public List<CollectionItem> GetItemsWithLabelValue(string label, string value)
		{
			// LabelToIndex runs again for each item. An unknown label throws on the first item,
			// but an empty collection returns an empty list without checking the label.
			return collectionItems.Values.Where(x => x.data[LabelToIndex(label)].Equals(value)).ToList();
		}

		private int LabelToIndex(string label)
		{
			if (!collectionLabels.ContainsKey(label)) throw new Exception("No label defined: '" + label + "'");
			return collectionLabels[label];
		}

		public IEnumerable<string> GetPossibleValuesOfLabel(string label)
		{
			HashSet<string> values = new HashSet<string>();
			// Goes through the length-checked overload, so short rows add an empty string to the
			// set.
			foreach (CollectionItem item in Items) values.Add(GetLabelValue(label, item));
			return values;
		}

		public void PrintCollection()
		{
			string debugLog = "Collection: ";
			foreach (CollectionItem item in collectionItems.Values)
			{
				if (Singleton<DataManager>.I.unlockManager.IsUnlocked(item))
				{
					debugLog += "\n - " + item.key + " UNLOCKED! Data: " + item.data.ToJoinedString('[', ']');
				}
				else
				{
					debugLog += "\n - " + item.key + " is LOCKED! Data: " + item.data.ToJoinedString('[', ']');
				}
			}
			Debug.Log(debugLog);
		}

		public void PrintUnlockState()
		{
			string debugLog = "Unlock state: ";
			foreach (CollectionItem item in collectionItems.Values)
			{
				if (Singleton<DataManager>.I.unlockManager.IsUnlocked(item))
				{
					debugLog += "\n - " + item.key + " is UNLOCKED!";
				}
				else
				{
					debugLog += "\n - " + item.key + " is LOCKED!";
				}
			}
			Debug.Log(debugLog);
		}

		public void ResetNewState()
		{
			foreach (CollectionItem item in Items) item.isNew = false;
		}
	}
}
