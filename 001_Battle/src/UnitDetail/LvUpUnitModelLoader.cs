/*
 * Shows one unit's model under this object. Set starts an asynchronous load through UnitLoader for
 * a non-zero id, with a loading indicator shown until the model is placed with its configured
 * position, a 180° turn and a scale from the master data size. Repeating the current id only
 * replays the idle animation. Set(0) destroys the model and cancels any pending load. ModelPlay
 * reloads through Set if the model is gone.
 */
using UnityEngine;
using System.Collections;

namespace UnitDetail
{
	public class LvUpUnitModelLoader : MonoBehaviour {
		int ID;

		UIAssetLoadController load;
		GameObject unitModel;
		public Vector3 DefaultPosition = new Vector3(0, -90.0f, 0);
		public float DefaultScale = 125.0f;

		void Awake () {
			load = gameObject.AddComponent<UIAssetLoadController>();
		}
		
		void Start () {
		
		}


		public void Set(int unitID)
		{
			if (unitID != 0) {
				gameObject.SetActive(true);
				// The same unit is already loaded, so replay idle instead of loading again.
				if (unitID == ID && unitModel != null) {
					unitModel.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
					return;
				}
				if (unitModel != null) {
					DestroyModel();
				}

				// Stops an earlier load first so two coroutines never both place a model.
				StopCoroutine("SetModel");
				load.DestroyAssetLoadParentObj();
				StartCoroutine("SetModel", unitID);
			}
			else {
				if (unitModel != null) {
					DestroyModel();
				}

				load.DestroyAssetLoadParentObj();
				StopCoroutine("SetModel");
			}
			ID = unitID;
		}

		IEnumerator SetModel(int unitID)
		{
			load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
			GameObject loadAssetObj = load.MakeAssetLoadingObj(load.LoadUIsize, transform);
			loadAssetObj.transform.localPosition += new Vector3(0.0f, 1.0f, 0.0f);

			UnitAssetPath unitAsset = new UnitAssetPath(unitID, 0);
			UnitBundle unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnim(unitAsset);
			while (!unit.IsDone) {
				yield return 0;
			}

			unitModel                    = unit.InstantiateModel(true);
			unitModel.transform.parent   = transform;
			unitModel.transform.localPosition = DefaultPosition;
			unitModel.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);


			double size = CacheManager.UnitMasterData[unitID.ToString()].size;
			// For example, a size of 1.2 with DefaultScale 125 gives 150 on x and y, while z stays
			// 1.
			unitModel.transform.localScale = new Vector3(DefaultScale * (float)size, DefaultScale * (float)size, 1.0f );
			load.DestroyAssetLoadParentObj();
		}

		/// <summary>
		/// Destroys the Idle clip and the Animation component first, then the model.
		/// </summary>
		void DestroyModel()
		{
			Animation anim = unitModel.GetComponent<Animation>();
			AnimationClip clip = anim.GetClip("Idle");
			if (clip != null) {
				UnityEngine.Object.DestroyImmediate(clip);
			}
			if (anim != null) {
				UnityEngine.Object.DestroyImmediate(anim);
			}
			UnityEngine.Object.DestroyImmediate(unitModel);
		}

		public void ModelPlay()
		{
			if (unitModel == null) {
				Set(ID);
				return;
			}
			unitModel.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
		}
	}
}
