/*
 * Each frame, copies the target camera's orthographic size onto the camera on this object,
 * skipping frames while GameSceneManager reports a scene change.
 */
using UnityEngine;
using System.Collections;

public class SynchroCameraSize : MonoBehaviourCustom
{
    private Camera myCamera;
    public Camera target;

    private IEnumerator Start()
    {
        myCamera = gameObject.GetComponent<Camera>();

        while (true)
        {
            // Yields first, so the first copy happens one frame after Start.
            yield return 0;

            if (Singleton<GameSceneManager>.Instance.isChanging)
            {
                continue;
            }

            myCamera.orthographicSize = target.orthographicSize;
        }
    }
}
