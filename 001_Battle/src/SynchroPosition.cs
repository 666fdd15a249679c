/*
 * Makes this object follow another transform's world position and local scale every frame, except
 * during scene changes. Start first waits until JobcraftDataManager reports IsStarted and
 * JobcraftObject's BoardObjRoot exists.
 */
using UnityEngine;
using System.Collections;

public class SynchroPosition : MonoBehaviourCustom
{
    public Transform targetTransform;

    private IEnumerator Start()
    {
        while (!JobcraftDataManager.Instance.IsStarted)
        {
            yield return 0;
        }

        while (JobcraftObject.Instance.BoardObjRoot == null) 
        {
            yield return 0;
        }

        // With no target assigned in the inspector, this object follows the board root.
        if (targetTransform == null)
        {
            targetTransform = JobcraftObject.Instance.BoardObjRoot.transform;
        }

        while (true)
        {
            if (!Singleton<GameSceneManager>.Instance.isChanging)
            {
                gameObject.transform.position = targetTransform.position;
                gameObject.transform.localScale = targetTransform.localScale;
            }

            yield return 0;
        }
    }
}
