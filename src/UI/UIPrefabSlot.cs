/*
 * Creates one copy of prefab under this transform the first time it is asked and returns its
 * component T. Later calls reuse that copy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIPrefabSlot : MonoBehaviour {
        public GameObject prefab;

        GameObject spawnedGo;
        public T SpawnAndGet<T>() where T : Component {
            // Later calls return GetComponent<T> on the first copy, which gives null if the copy
            // has no T. If the copy was destroyed, the Unity null check fails and a new copy is
            // made.
            if(spawnedGo != null) {
                return spawnedGo.GetComponent<T>();
            }
            var newElementRef = prefab.GetComponent<T>().DuplicateInstance();
            newElementRef.gameObject.SetActive(true);
            newElementRef.transform.SetParent(transform);
            // With a zero sizeDelta, the copy's size equals the span between its anchors inside
            // the slot.
            newElementRef.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            newElementRef.transform.localPosition = Vector3.zero;
            newElementRef.transform.localScale = Vector3.one;
            spawnedGo = newElementRef.gameObject;

            return newElementRef;
        }
    }
}
