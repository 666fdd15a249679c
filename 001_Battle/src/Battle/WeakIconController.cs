/*
 * Spawns one weak-point icon under this object per SetWeekIcon call, with zero local position and
 * unit scale. It then hands the target transforms and size to the icon's WeakIconMove, which
 * tracks them.
 */
using UnityEngine;

namespace Battle
{
    public class WeakIconController : MonoBehaviour
    {
        public GameObject WeakIconPrefab;

        public WeakIconController()
        {
        }

        public void SetWeekIcon(System.Collections.Generic.List<Transform> target, Vector2 size)
        {
            GameObject tmp = (GameObject)Instantiate(WeakIconPrefab);
            tmp.transform.SetParent(this.transform);
            tmp.transform.localPosition = Vector3.zero;
            tmp.transform.localScale = Vector3.one;

            WeakIconMove move = tmp.GetComponent<WeakIconMove>();
            move.Init(target, size);
        }

    }
}
