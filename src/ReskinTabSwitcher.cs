/*
 * Reskins a tab button in two places at once: the button's disabled-state sprite takes
 * activeSprite and the image's own sprite takes inactiveSprite. Both go back to the originals
 * saved in Awake when the reskin does not apply.
 */
using RenraVio;
using UnityEngine;
using UnityEngine.UI;

public class ReskinTabSwitcher : AbstractReskinUpdater {
    public Sprite activeSprite;
    public Sprite inactiveSprite;
    Sprite activeOriginal;
    Sprite inactiveOriginal;

    void Awake() {
        var button = this.GetComponent<Button>();
        activeOriginal = button.spriteState.disabledSprite;
        inactiveOriginal = button.image.sprite;
    }

    protected override void Activate(bool choice) {
        var button = this.GetComponent<Button>();
        var state = button.spriteState;
        state.disabledSprite = choice ? activeSprite : activeOriginal;
        button.spriteState = state;
        button.image.sprite = choice ? inactiveSprite : inactiveOriginal;
    }
}
