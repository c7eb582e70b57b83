/*
 * Sizes and places an Image from per-unit title layout values, choosing the unit by the image's
 * sprite name. Awake records the starting Y position, and Update runs on enable and then every
 * frame in play mode. Update turns a sprite name containing "_collection" into a unit key and
 * reads that unit's view data only when the key changes. It then makes the rect a 512*scale square
 * and offsets it by the cached dx and dy.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle
{
    public class UIAutoAlignedUnit : MonoBehaviour
    {
        Image image;
        
        public float scale;
        public int dx;
        public int dy;
        public string lastKey = string.Empty;
        
        public bool useY = true;

        float startY;

        void Awake()
        {
            // Stored once, so dy is always added to the authored Y and offsets do not pile up from
            // frame to frame.
            startY = GetComponent<RectTransform>().anchoredPosition.y;
        }

        void OnEnable()
        {
            // Applies the layout at once, before the first frame after enabling.
            Update();
        }

        void Update()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (image == null)
            {
                image = GetComponent<Image>();
            }

            if (image.sprite == null)
            {
                return;
            }

            if (!image.sprite.name.Contains("_collection"))
            {
                return;
            }

            var unitKey = image.sprite.name.Replace("_collection", string.Empty);
            // Keeps the first letter upper case and lowers the rest, so sprite "FIRE_collection"
            // gives key "Fire".
            unitKey = unitKey.Substring(0, 1).ToUpper() + unitKey.Substring(1, unitKey.Length - 1).ToLower();
            
            // The data manager is queried only when the sprite's key changes; otherwise the cached
            // scale and offsets are reused.
            if (lastKey != unitKey)
            {
                lastKey = unitKey;
            
                var viewData = Singleton<DataManager>.I.unitManager.GetPlayerUnitData(unitKey).ViewData;
            
                scale = viewData.title_scale;
                dx = viewData.title_dx;
                dy = viewData.title_dy;
            }

            var myRT = image.GetComponent<RectTransform>();

            myRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 512f * scale);
            myRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 512f * scale);

            if (!useY)
            {
                // This overwrites the cached dy, so the Y stays at startY until a new key reloads
                // dy.
                dy = 0;
            }
            
            myRT.anchoredPosition = new Vector2(dx, startY + dy);
        }
    }
}
