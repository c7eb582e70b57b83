/*
 * Holds one collection entry's key and raw data. Each field value is fetched through the data
 * manager's label lookup, and the flags are true only when that value is exactly "x".
 */
using UnityEngine;
using RenraVio;

namespace RenraVio
{
[System.Serializable]
public class CollectionItem
{
	public string key;
	public string[] data;
	public bool isNew;

	public CollectionItem(string key, string[] data)
	{
		this.key = key;
		this.data = data;
		isNew = false;
	}

	public bool IsVisible
	{
		get => Match("visible", "x");
	}

	public bool IsUnknown
	{
		get => Match("unknown", "x");
	}

	public bool IsUnlockNotified
	{
		get => Match("unlock_notify", "x");
	}

	public string LocalizedName
	{
		get => Localization.GetText("name_" + key, true);
	}

	public string LocalizedDescription
	{
		get => Localization.GetText("desc_" + key, true);
	}

	public string LocalizedType
	{
		// The type value is lowercased before the localization key is built.
		get => Localization.GetText("type_" + Get("type").ToLower(), true);
	}

	public override string ToString()
	{
		return key + ": " + data.ToJoinedString('[', ']');
	}

	public string Get(string label)
	{
		return Singleton<DataManager>.I.collectionManager.GetLabelValue(label, this);
	}

	public string[] GetArray(string label)
	{
		// Multi-value labels are dash separated: "a-b" gives two entries, and an empty value gives
		// one empty string.
		return Get(label).Split(new[] { '-' });
	}

	public bool Match(string label, string value)
	{
		return Get(label).Equals(value);
	}

	public bool IsNone()
	{
		return key == "NONE";
	}

	public string GetServerCode()
	{
		return Get("code");
	}
}

}
