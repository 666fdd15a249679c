/*
 * Builds the battle stage background. On first use it instantiates the stage's background asset
 * and takes its child "1" as a tile template. It also reads the parallax speeds and the wall
 * markers from that asset, then lays copies of the tile out to either side. Generate reads raid
 * mode from the BattleManager singleton and the background asset from BattleMasterDataManager, so
 * both must be ready before it runs. Every tile in bgList is also handed to BackgroundScroller.
 * The walls and end markers sit at the same x distance on each side of the centre.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    public class BackgroundGenerator : MonoBehaviourCustom
    {
		private const float backgroundDepth = 0f;
		private const float wallDepth = 0f;
		/// <summary>
		/// Horizontal spacing between neighbouring tiles in local units; each copy is offset by a
		/// whole multiple of it.
		/// </summary>
		private const float backgroundWidth = 20.48f;
		/// <summary>
		/// Half-width of the playable area. The walls go at plus and minus this value, or at twice
		/// it in raid battles.
		/// </summary>
		private const float wallRangeFromCenter = 15f;
		public BackgroundScroller BackgroundScroller;
		public Transform LeftEnd;
		public Transform RightEnd;
		/// <summary>
		/// SetCurrentBG may replace this with a collider object from the background asset, so
		/// Generate positions whichever object is set after that step.
		/// </summary>
		public Transform LeftWallObj;
		public Transform RightWallObj;
        GameObject currentMapModel;
        float xWallPosition;
        /// <summary>
        /// Holds the template tile and every copy. Its count tells Generate where to resume, so
        /// once five tiles exist, later calls add none.
        /// </summary>
        IList<GameObject> bgList = new List<GameObject>();

        public float GetxWallPosition()
        {
            return xWallPosition;
        }

		public void Generate()
		{
			int bgNum = 4;

			// Loading the asset has to come first because it can swap LeftWallObj and
			// RightWallObj, which are positioned below.
			if (currentMapModel == null)
			{
				SetCurrentBG();
			}

			int currentBgNum = bgList.Count;

			// Example: 15 puts the walls at x = -15 and 15, and a raid battle moves them to -30
			// and 30. These positions are recomputed on every call, even when no tiles are added.
			xWallPosition = wallRangeFromCenter;
			if (PhotonSingleton<BattleManager>.Instance.IsRaidBattle)
			{
				xWallPosition *= 2;
			}
			Vector3 pos = new Vector3 (xWallPosition * -1, 0f, 0f);
			LeftEnd.transform.localPosition = pos;
			// The end marker is placed in local space, but the wall object in world space.
			LeftWallObj.position = pos;

			pos = new Vector3 (xWallPosition, 0f, 0f);
			RightEnd.transform.localPosition = pos;
			RightWallObj.position = pos;

			// Five tiles in total: the template plus four copies.
			bgNum ++;

			Vector3 emptyVec = currentMapModel.transform.localPosition;
			for(int bgCount = currentBgNum; bgCount < bgNum; bgCount++)
			{
				var obj = GameObject.Instantiate(currentMapModel) as GameObject;
				obj.transform.parent = currentMapModel.transform.parent;

				Vector3 tmpVec = emptyVec;

                // Odd counts go right and even counts go left, one tile width further every two
                // steps. Counts 1, 2, 3 and 4 land at +20.48, -20.48, +40.96 and -40.96 from the
                // template, giving a strip of five tiles centred on it.
                if(bgCount % 2 == 0)
                {
                    tmpVec.x -= (backgroundWidth * (int)(bgCount / 2.0f));
                }
                else
                {
                    tmpVec.x += (backgroundWidth * (int)(bgCount / 2.0f + 1.0f));
                }

				obj.transform.localPosition = tmpVec;
				bgList.Add (obj);
				BackgroundScroller.AddBG (obj);
			}
		}

        /// <summary>
        /// Instantiates the stage background under this object with zero offset and unit scale,
        /// then pulls out the pieces that Generate and BackgroundScroller rely on. The asset needs
        /// a child named "1"; if it is missing, Find returns null and the .gameObject access
        /// throws.
        /// </summary>
        void SetCurrentBG()
        {
            var mapSortInfo = (GameObject)Instantiate(Singleton<BattleMasterDataManager>.Instance.BackgroundAsset);
            mapSortInfo.transform.parent = this.transform;
			mapSortInfo.transform.localPosition = new Vector3 (0f, 0f, 0f);
            mapSortInfo.transform.localScale = Vector3.one;
            currentMapModel = mapSortInfo.transform.Find ("1").gameObject;
            bgList.Add (currentMapModel);
			BackgroundScroller.AddBG (currentMapModel);

            //2枚使用する背景はここでBackgroundScrollerに登録
            if (mapSortInfo.transform.Find("2") != null)
            {
                // Child "2" is registered for scrolling but not added to bgList, so it does not
                // count toward the five tiles.
                BackgroundScroller.AddBG(mapSortInfo.transform.Find("2").gameObject);
            }

            //そのステージのスクロール速度を取得
            Transform scrollTransform = mapSortInfo.transform.Find("scroll");
            if (scrollTransform != null)
            {
                // The local scale x and y of the "scroll" child are read as the middle and far
                // parallax speeds. Without that child, the scroller keeps its serialized values.
                BackgroundScroller.MiddleScrollSpeed = scrollTransform.transform.localScale.x;
                BackgroundScroller.FarScrollSpeed = scrollTransform.transform.localScale.y;
            }

            //その背景についてる壁コライダーを左右で取得しておく
            BoxCollider2D[] wallColliders = mapSortInfo.GetComponentsInChildren<BoxCollider2D>();
            // Every BoxCollider2D component under the asset is destroyed after inspection, while
            // its Transform stays in place as a wall marker. Unity defers the actual destruction
            // to the end of the frame.
            for(int counter = 0 ; counter < wallColliders.Length ; counter++)
            {
                // Colliders whose name's Left(1) is "L" or "R" mark the walls. If several match,
                // the last one found wins.
                if(wallColliders[counter].gameObject.name.Left(1) == "L")
                {
                    LeftWallObj = wallColliders[counter].transform;
                }
                else if(wallColliders[counter].gameObject.name.Left(1) == "R")
                {
                    RightWallObj = wallColliders[counter].transform;
                }

                //色々処理し終えたら削除
                Destroy(wallColliders[counter]);
            }

            // GetComponent returns null when the asset root has no Animator, and in that case
            // BattleManager receives null.
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator = mapSortInfo.gameObject.GetComponent<Animator>();
        }

        /// <summary>
        /// Shows or hides the end markers placed by Generate; an unassigned marker is skipped.
        /// </summary>
        public void SetColliderActive(bool isActive)
        {
            if (LeftEnd != null)
            {
                LeftEnd.gameObject.SetActive(isActive);
            }

            if (RightEnd != null)
            {
                RightEnd.gameObject.SetActive(isActive);
            }
        }
    }
}
