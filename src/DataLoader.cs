/*
 * Static helpers that build Resources paths from keys and element names and load sprites. A
 * missing asset comes back as null, except unlock sprites, which can fall back to a placeholder.
 */
using UnityEngine;
using RenraVio.Battle;

namespace RenraVio
{

public static class DataLoader
{
    /// <summary>
    /// Character art uses the uppercased key; the card and icon loaders below lowercase it.
    /// </summary>
    public static Sprite LoadUnitBattleSprite(string unitKey)
    {
        return Resources.Load<Sprite>("Textures/Characters/" + unitKey.ToUpper() + "_battle");
    }

    public static Sprite LoadCollectionSprite(string itemKey)
    {
        return Resources.Load<Sprite>("Textures/Characters/" + itemKey.ToUpper() + "_collection");
    }

    public static Sprite LoadHiRezCollectionSprite(string itemKey)
    {
        return Resources.Load<Sprite>("Textures/Characters/" + itemKey.ToUpper() + "_collection_1024");
    }

    public static Sprite LoadUnlockSprite(string actualKey, bool fallbackToPlaceholder = true)
    {
        Debug.Log("Loading unlock sprite: " + actualKey);
        var sprite = Resources.Load<Sprite>("Textures/Unlock/" + actualKey);
        // With the flag on, a missing sprite is replaced by the sprite named placeholder in the
        // same folder.
        if (sprite == null && fallbackToPlaceholder)
        {
            Debug.LogWarning("Could not find unlock sprite " + actualKey);
            sprite = LoadUnlockSprite("placeholder");
        }
        return sprite;
    }

    public static Sprite LoadCardPortrait(string key)
	{
		return Resources.Load<Sprite>("Textures/Characters/Cards/" + key.ToLower() + "_card");
    }

	public static Sprite LoadCardIcon(string key)
	{
		return Resources.Load<Sprite>("Textures/Characters/Icons/" + key.ToLower() + "_icon");
    }

    /// <summary>
    /// Element paths use the lowercased enum name.
    /// </summary>
    public static Sprite LoadCardBackground(Element element)
	{
        return Resources.Load<Sprite>("Textures/Cards/card_bg_" + element.ToString().ToLower());
    }

    public static Sprite LoadSkillIcon(Element element, int skillNumber)
	{
		// A literal 0 precedes the number: for element E, 3 gives icon_skill_e_03, but 12 gives
		// icon_skill_e_012.
		return Resources.Load<Sprite>("Textures/Skills/icon_skill_" + element.ToString().ToLower() + "_0" + skillNumber);
    }

	public static Sprite LoadFocusBackground(Element element)
	{
        return Resources.Load<Sprite>("Textures/Focus/AnimBG_" + element.ToString().ToLower());
    }

	public static Sprite LoadElementalImage(string baseName, Element element)
	{
		return Resources.Load<Sprite>("Textures/Elemental/" + baseName + "_" + element.ToString().ToLower());
    }

}

}
