/*
 * Gives the stage a parallax effect. Each frame it measures how far the main camera moved along x,
 * then shifts every registered middle layer by that distance times MiddleScrollSpeed and every far
 * layer by that distance times FarScrollSpeed. BackgroundGenerator registers tiles through AddBG
 * and may overwrite both speeds from the stage asset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class BackgroundScroller : MonoBehaviourCustom
    {
        [Range(0, 1)]
        [SerializeField] public float MiddleScrollSpeed = 0.2f;
        [SerializeField][Range(0, 1)] public float FarScrollSpeed = 0.4f;

        Transform cameraTransform;
        float oldPositionX;

        float moveDistance;

        List<Transform> middleBGList = new List<Transform>();
        List<Transform> farBGList = new List<Transform>();

        Vector3 calcVec3 = Vector3.zero;

        void Start()
        {
            cameraTransform = Camera.main.transform;
            oldPositionX = cameraTransform.position.x;
        }

        void Update()
        {
            // During an ultimate the stored camera x is not updated. The camera movement made in
            // that time is therefore applied in one step on the first frame afterwards.
            if (PhotonSingleton<BattleManager>.Instance.InUlt)
                return;
            moveDistance = cameraTransform.position.x - oldPositionX;
            if (moveDistance == 0)
            {
                return;
            }

            // Layers move in the same direction as the camera, so a higher speed makes a layer
            // look further away. With the default speeds, a camera move of 1.0 shifts middle
            // layers by 0.2 and far layers by 0.4.
            for (int i = 0; i < middleBGList.Count; i++)
            {
                calcVec3.Set(moveDistance * MiddleScrollSpeed, 0, 0);
                middleBGList[i].localPosition += calcVec3;
            }

            for (int i = 0; i < farBGList.Count; i++)
            {
                calcVec3.Set(moveDistance * FarScrollSpeed, 0, 0);
                farBGList[i].localPosition += calcVec3;
            }

            oldPositionX = cameraTransform.position.x;
        }

        /// <summary>
        /// Expects children named middle01 and far01 on every tile. Each is kept by reference and
        /// moved in Update from then on.
        /// </summary>
        public void AddBG(GameObject bg)
        {
            Transform middleBGTransform = bg.transform.FindChild("middle01");
            middleBGList.Add(middleBGTransform);

            Transform farBGTransform = bg.transform.FindChild("far01");
            farBGList.Add(farBGTransform);
        }
    }
}
