/*
 * Each frame, places this object in canvas-local coordinates over targetObj's on-screen position.
 * It waits for a target and reads the canvas size once, so later canvas resizes are not picked up.
 */
using UnityEngine;
using System.Collections;

public class World2Screen : MonoBehaviourCustom
{
    public GameObject targetObj;

    private IEnumerator Start()
    {
        while (targetObj == null) 
        {
            yield return 0;
        }

        RectTransform rect = Singleton<GameUIManager>.Instance.Canvas.GetComponent<RectTransform> ();
        float width = rect.sizeDelta.x;
        float height = rect.sizeDelta.y;

        while (true)
        {
            yield return 0;

            // The viewport point (0 to 1) is scaled to canvas units and shifted so the canvas
            // centre is 0. Example: (0.75, 0.5) on a 1080×1920 canvas gives (270, 0).
            Vector3 vec = Camera.main.WorldToViewportPoint(targetObj.transform.position);
            vec.x *= width;
            vec.y *= height;
            vec.x -= width/2f;
            vec.y -= height/2f;
            vec.z = 0f;

            transform.localPosition = vec;
        }
    }

    void Update()
    {
    }
}
