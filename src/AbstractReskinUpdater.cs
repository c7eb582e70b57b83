/*
 * Decides on each enable whether the reskinned GUI applies: it applies when the collection item is
 * unlocked and known, config can force it on, and forcing it locked wins over both.
 */
using RenraVio;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractReskinUpdater : MonoBehaviour {
    void OnEnable() {
        var collecItem = Singleton<DataManager>.I.collectionManager.GetItem("CollectionGUIReskin");
        var choice = Singleton<DataManager>.I.unlockManager.IsUnlocked(collecItem) && !collecItem.IsUnknown;
        if (ConfigManager.I.appConfig.forceReskinUnlocked)
            choice = true;
        if (ConfigManager.I.appConfig.forceReskinLocked)
            choice = false;
        Activate(choice);
    }

    protected abstract void Activate(bool choice);
}
