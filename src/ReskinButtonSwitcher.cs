/*
 * Switches the button's pressed sprite between the reskin sprite and the one saved in Awake; Awake
 * runs before OnEnable, so the original is saved before the first switch.
 */
using RenraVio;
using UnityEngine;
using UnityEngine.UI;

public class ReskinButtonSwitcher : AbstractReskinUpdater {
    public Sprite reskinSprite;
    Sprite originalSprite;

    void Awake() {
        originalSprite = this.GetComponent<Button>().spriteState.pressedSprite;
    }

    protected override void Activate(bool choice)
    {
        var button = this.GetComponent<Button>();
        var state = button.spriteState;
        state.pressedSprite = choice ? reskinSprite : originalSprite;
        button.spriteState = state;
    }
}
