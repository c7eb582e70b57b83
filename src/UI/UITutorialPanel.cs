/*
 * Draws the tutorial overlay for the step the controller hands it. Prepare stores the step,
 * records which of its text, tip and shown areas are active and hides its children. It also calls
 * PrepareEmpty, which leaves at most a transparent input blocker. ShowPanel reveals the step's
 * children and copies the layout of its text and tip rects onto the panel's own boxes. It then
 * sizes four dimmed rectangles around the shown area, leaving that area uncovered. Hide puts the
 * area objects back to the states recorded in Prepare and switches off the step and the panel, so
 * Prepare must run first.
 */
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UITutorialPanel : MonoBehaviour {
        /// <summary>
        /// Four rectangles that dim everything around the shown area; bgLeft also serves as the
        /// full-width input blocker.
        /// </summary>
        public RectTransform bgTop;
        public RectTransform bgBot;
        public RectTransform bgLeft;
        public RectTransform bgRight;

        public RectTransform textAreaRect;
        public RectTransform tipAreaRect;
        TutorialInstance currentInstance;

        /// <summary>
        /// Read from activeSelf in Prepare, before the step's children are switched off. Hide uses
        /// them to restore those objects.
        /// </summary>
        bool usesShownArea;
        bool usesText;
        bool usesTip;

        /// <summary>
        /// Changes the anchors while keeping the world position, so anchoredPosition is then
        /// measured from the new anchors.
        /// </summary>
        public void RealignToAnchors(RectTransform rt, Vector2 anchorsMin, Vector2 anchorsMax) {
            var worldPosition = rt.position;
            rt.anchorMax = anchorsMax;
            rt.anchorMin = anchorsMin;
            rt.position = worldPosition;
        }

        public void ShowPanel() {
            // Undoes Prepare's switching off of the step's direct children.
            foreach(Transform child in currentInstance.transform) {
                child.gameObject.SetActive(true);
            }

            textAreaRect.gameObject.SetActive(usesText);
            if(usesText) {
                var textComponent = textAreaRect.GetComponentInChildren<Text>();
                Localization.GetTextUI(textComponent, currentInstance.localizationKey);
                var text = textComponent.text;
                // If the localized text is empty, the raw key is shown instead, so a missing
                // translation still shows something.
                if(text != null && text.Length > 0) {
                    textComponent.text = text;
                } else {
                    textComponent.text = currentInstance.localizationKey;
                }
                // Anchors are set before the sizes because SetSizeWithCurrentAnchors works
                // relative to the current anchors.
                textAreaRect.anchorMax = currentInstance.textArea.anchorMax;
                textAreaRect.anchorMin = currentInstance.textArea.anchorMin;
                textAreaRect.anchoredPosition = currentInstance.textArea.anchoredPosition;
                textAreaRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentInstance.textArea.rect.width);
                textAreaRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentInstance.textArea.rect.height);
            }
            if(currentInstance.textArea != null)
                currentInstance.textArea.GetComponent<Image>().enabled = false;

            tipAreaRect.gameObject.SetActive(usesTip);
            if(usesTip) {
                tipAreaRect.anchorMax = currentInstance.tipArea.anchorMax;
                tipAreaRect.anchorMin = currentInstance.tipArea.anchorMin;
                tipAreaRect.anchoredPosition = currentInstance.tipArea.anchoredPosition;
                tipAreaRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentInstance.tipArea.rect.width);
                tipAreaRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentInstance.tipArea.rect.height);
                tipAreaRect.rotation = currentInstance.tipArea.rotation;
            }
            if(currentInstance.tipArea != null)
                currentInstance.tipArea.GetComponent<Image>().enabled = false;

            // Without a shown area only the transparent left rectangle stays, blocking input.
            if(currentInstance.shownArea == null) {
                bgLeft.gameObject.SetActive(true);
                return;
            }

            var shownRect = currentInstance.shownArea.rect;

            // These compare the screen aspect with the 1334×750 reference. On a 4:3 screen: 1.333
            // / 1.779 ≈ 0.75, giving expandMultH ≈ 0.925 and expandMultV ≈ 0.825. On a 2:1 screen
            // they give about 1.037 and 1.087.
            float rectAspect = (float) Screen.width / (float) Screen.height;
            float bgWidth = 1334f;
            float bgHeight = 750f;
            float gameAspect = bgWidth / bgHeight;
            float additionalAspect = rectAspect / gameAspect;
            float expandMultH = (additionalAspect - 1f) * 0.3f + 1f;
            float expandMultV = (additionalAspect - 1f) * 0.7f + 1f;

            var prevAnchorMin = currentInstance.shownArea.anchorMin;
            var prevAnchorMax = currentInstance.shownArea.anchorMax;
            // With centred anchors, anchoredPosition becomes the area's offset from the centre of
            // its parent. The original anchors are restored at the end.
            RealignToAnchors(currentInstance.shownArea, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
            var offsetX = currentInstance.shownArea.anchoredPosition.x;
            var offsetY = currentInstance.shownArea.anchoredPosition.y;

            // The horizontal half-extent is multiplied by expandMultH and the vertical one divided
            // by expandMultV. Example: a centred 200×100 area with both multipliers at 1 gives
            // left 567, right −567, bottom 325 and top −325.
            var leftSpace = ((bgWidth / 2f) * expandMultH + offsetX) - shownRect.width / 2f;
            var rightSpace = (-(bgWidth / 2f) * expandMultH + offsetX) + shownRect.width / 2f;
            var botSpace = ((bgHeight / 2f) / expandMultV + offsetY) - shownRect.height / 2f;
            var topSpace = (-(bgHeight / 2f) / expandMultV + offsetY) + shownRect.height / 2f;
            // Activated before the check, so if the shown area was inactive when Prepare ran, the
            // transparent full-width bgLeft is still the only active rectangle.
            bgLeft.gameObject.SetActive(true);
            if(usesShownArea) {
                bgLeft.offsetMax = new Vector2(leftSpace, 0);
                bgRight.offsetMin = new Vector2(rightSpace, 0);
                // The bottom and top rectangles take the left and right offsets as well, so they
                // cover only the column directly below and above the area.
                bgBot.offsetMin = new Vector2(leftSpace, 0);
                bgBot.offsetMax = new Vector2(rightSpace, botSpace);
                bgTop.offsetMin = new Vector2(leftSpace, topSpace);
                bgTop.offsetMax = new Vector2(rightSpace, 0);
                bgLeft.gameObject.SetActive(usesShownArea);
                bgRight.gameObject.SetActive(usesShownArea);
                bgBot.gameObject.SetActive(usesShownArea);
                bgTop.gameObject.SetActive(usesShownArea);

                // 50% black dims everything outside the area.
                bgLeft.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
                bgRight.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
                bgBot.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
                bgTop.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
            }

            // The marker image is hidden so the uncovered area shows the game beneath.
            currentInstance.shownArea.GetComponent<Image>().enabled = false;

            RealignToAnchors(currentInstance.shownArea, prevAnchorMin, prevAnchorMax);
        }

        public void Show() {
            this.gameObject.SetActive(true);
        }
        public void Hide() {
            // Returns each area object to the active state recorded in Prepare.
            if(currentInstance.textArea != null)
                currentInstance.textArea.gameObject.SetActive(usesText);
            if(currentInstance.tipArea != null)
                currentInstance.tipArea.gameObject.SetActive(usesTip);
            if(currentInstance.shownArea != null)
                currentInstance.shownArea.gameObject.SetActive(usesShownArea);
            currentInstance.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
        }

        public void Prepare(TutorialInstance instance) {
            this.currentInstance = instance;
            instance.gameObject.SetActive(true);
            // Blocks clicks during the start delay unless the step allows them.
            PrepareEmpty(instance.clicksEnabledDuringDelay);
            // These flags must be read before the loop below switches the children off; otherwise
            // any area that is a direct child would read as inactive.
            usesText = instance.textArea != null && instance.textArea.gameObject.activeSelf;
            usesTip = instance.tipArea != null && instance.tipArea.gameObject.activeSelf;
            usesShownArea = instance.shownArea != null && instance.shownArea.gameObject.activeSelf;
            foreach(Transform child in instance.transform) {
                child.gameObject.SetActive(false);
            }
        }
        public void PrepareEmpty(bool clicksEnabledDuringDelay) {
            Show();
            tipAreaRect.gameObject.SetActive(false);
            textAreaRect.gameObject.SetActive(false);
            var width = GetComponent<RectTransform>().rect.width;
            // bgLeft's right edge is pushed out by the panel width, and all four rectangles are
            // made fully transparent.
            bgLeft.offsetMax = new Vector2(width, 0);
            bgLeft.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            bgRight.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            bgBot.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            bgTop.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            // When clicks are allowed during the delay, no rectangle stays active.
            bgLeft.gameObject.SetActive(!clicksEnabledDuringDelay);
            bgRight.gameObject.SetActive(false);
            bgBot.gameObject.SetActive(false);
            bgTop.gameObject.SetActive(false);
        }
    }
}
