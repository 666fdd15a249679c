/*
 * Waits until GameSceneManager reports the ReloadBattle scene, then shows the game canvas and
 * empties the footer and header menus. It switches the canvas to screen-space camera mode and asks
 * ReturnMultiBattleManager to rejoin the last room.
 */
using UnityEngine;
using System.Collections;

public class ReloadBattleManager : MonoBehaviour
{

    // Use this for initialization
    IEnumerator Start()
    {
        while (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.ReloadBattle)
        {
            yield return Waits.Wait;
        }
        Singleton<GameUIManager>.Instance.Canvas.SetActive(true);

        Singleton<GameSceneManager>.Instance.PlayIOAnim(false);
        SingletonMonoBehaviour<FooderController>.Instance.anim.Play("GlobalMenuEmpty");
        SingletonMonoBehaviour<HeaderController>.Instance.anim.Play("HeaderEmpty");
        Singleton<GameUIManager>.Instance.Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

        PhotonSingleton<ReturnMultiBattleManager>.Instance.ReturnLastRoom();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
