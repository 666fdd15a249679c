/*
 * Fills an alert with a unit's name, job icon and unit icon. SetData builds both asset paths and
 * starts two coroutines. Each coroutine shows a loading object, hides its RawImage and polls the
 * asset bundle load every frame. On success it assigns the texture, removes the loading object and
 * shows the image. On a load error the image stays hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//交代クエスト時のアクセサリー装備のアラート
public class AccessoryEquipAlertController : MonoBehaviourCustom
{
    public Text UnitName;
    public UIAssetLoadController UnitIcon;
    public UIAssetLoadController JobIcon;

    public void SetData(UserUnitData data)
    {
        UnitName.text = data.unitDM.name;
        // The job id is formatted with Complete(4) before it goes into the icon path.
        string path = "/Image/icon/job_mini/jo" + data.unitDM.job_id.Complete(4) + "_mini_tex";
        StartCoroutine("LoadJobMiniImage", path);
        //キャラアイコン
        UnitAssetPath unitAssetPath = new UnitAssetPath(data.unitDM.id, data.skin_id);
        StartCoroutine("LoadUnitIcon", GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unitAssetPath));
    }

    private IEnumerator LoadUnitIcon(string path)
    {
        UnitIcon.MakeAssetLoadingObj(UnitIcon.LoadUIsize, UnitIcon.transform);
        RawImage tex = UnitIcon.GetComponent<RawImage>();
        tex.enabled = false;
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone)
            {
                //１フレーム待つ（WaitForefarmeだとスキップ可能ページでWaitがおかしくなる）
                yield return null;
            }
            if (response.Error == null)
            {
                tex.texture = (object)response.AssetBundle as Texture2D;
                UnitIcon.DestroyAssetLoadParentObj();
                tex.enabled = true;
            }
        }
    }

    IEnumerator LoadJobMiniImage(string path)
    {
        // Unlike the unit icon, this uses the loader variant that is not destroyed while inactive.
        JobIcon.MakeAssetLoadingObjDontDestroyAtNotActive(JobIcon.LoadUIsize, JobIcon.transform);
        RawImage tex = JobIcon.GetComponent<RawImage>();
        tex.enabled = false;
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone)
            {
                //１フレーム待つ（WaitForefarmeだとスキップ可能ページでWaitがおかしくなる）
                yield return null;
            }
            if (response.Error == null)
            {
                tex.texture = (object)response.AssetBundle as Texture2D;
                JobIcon.DestroyAssetLoadParentObj();
                tex.enabled = true;
            }
        }
    }
}
