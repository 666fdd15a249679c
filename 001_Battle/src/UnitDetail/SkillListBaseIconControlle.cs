/*
 * Loads a skill status icon from an asset bundle into IconRawImage while a 32x32 loading
 * placeholder is shown under it. LoadBaseIcon is a coroutine, so it has to be started with
 * StartCoroutine. It picks the path prefix from the SkillType, polls the request once per frame,
 * and reveals the texture only when a bundle came back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UnitDetail
{
	public class SkillListBaseIconControlle : MonoBehaviour
	{
		public enum SkillType
		{
			SPECIAL,
			DEBUFF,
			BUFF
		}

		public Text DetailText;

		public RawImage IconRawImage;

		public Image IconImage;

		public Image TypeImage;

		public IEnumerator LoadBaseIcon(int id, SkillType type)
		{
			// Alpha 0 hides any earlier texture until the new one arrives. If the load yields no
			// bundle, the icon stays transparent and the placeholder stays in place.
			IconRawImage.color = new Color(1f, 1f, 1f, 0f);
			UIAssetLoadController CtrlAsset = base.gameObject.GetComponent<UIAssetLoadController>();
			if (CtrlAsset == null)
			{
				CtrlAsset = base.gameObject.AddComponent<UIAssetLoadController>();
			}
			// Clearing first means a repeated call leaves only one placeholder on this object.
			CtrlAsset.DestroyAssetLoadObj();
			CtrlAsset.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L32x32, IconRawImage.gameObject.transform);
			string assetName = id.Complete(4);
			if (type == SkillType.SPECIAL)
			{
				assetName = "/Image/icon/Status/is" + assetName + "_tex";
			}
			else if (type == SkillType.DEBUFF)
			{
				assetName = "/Image/icon/Status/id" + assetName + "_tex";
			}
			else if (type == SkillType.BUFF)
			{
				assetName = "/Image/icon/Status/ib" + assetName + "_tex";
			}
			using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle(assetName, true, false, 0, string.Empty))
			{
				while (!nm.IsDone)
				{
					yield return 0;
				}
				if (nm != null && !(nm.AssetBundle == null))
				{
					IconRawImage.texture = (Texture2D)nm.AssetBundle;
					IconRawImage.color = new Color(1f, 1f, 1f, 1f);
					CtrlAsset.DestroyAssetLoadObj();
				}
			}
		}
	}
}
