/*
 * Builds the tiled battle background from one prefab. Generate instantiates the prefab once, takes
 * its child "1" as the tile to copy, and clones it out to 13 tiles placed alternately right and
 * left of the first, registering each with the scroller. SetCurrentBG also reads scroll speeds and
 * wall objects from the prefab and removes its 2D box colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GachaItem
{
	public class GachaItemBackgroundGenerator : MonoBehaviourCustom
	{
		const float backgroundDepth = 0.0f;
		const float wallDepth = 0.0f;

		//背景の幅はすべて同じ。
		const float backgroundWidth = 20.48f;

		//画面の中央から壁が位置するX座標。
		const float wallRangeFromCenter = 15.0f;
		
		// 背景のスクロールの度合いの調整
		public GachaItemBackgroundScroller BackgroundScroller;
		
		public Transform LeftEnd;
		public Transform RightEnd;
		public Transform LeftWallObj;
		public Transform RightWallObj;
		
		// 現在のマップに使われている背景のゲームオブジェクト。
		GameObject currentMapModel;
		// 毎ウェーブカメラの位置を更新するために、今までに生成した背景情報を記憶しておくリスト。
		IList<GameObject> bgList = new List<GameObject>();
		
		/// <summary>
		/// Generate the specified bgObj.
		/// </summary>
		/// <param name="bgObj">Background model for this battle.</param>
		public void Generate(Object bgObj)
		{
			// The count is raised to 13 below; since the first tile is already in bgList, the
			// first call adds 12 clones.
			int backgroundNum = 12;
			if (currentMapModel == null)
			{
				SetCurrentBG(bgObj);
			}
			
			int bgCount = bgList.Count;
			
			// After SetCurrentBG the wall fields point at the prefab's L and R collider objects,
			// if it had them, so those are what get removed here along with the end markers.
			Destroy(LeftEnd.gameObject);
			Destroy(RightEnd.gameObject);
			Destroy(LeftWallObj.gameObject);
			Destroy(RightWallObj.gameObject);

			backgroundNum++;
			
			Vector3 center = currentMapModel.transform.localPosition;
			// Starts at the current list size so existing tiles are not rebuilt. Odd i go right,
			// even i go left: i=1 gives +20.48, i=2 gives -20.48, i=3 gives +40.96, i=4 gives
			// -40.96, ending with six tiles on each side.
			for (int i = bgCount; i < backgroundNum; i++)
			{
				GameObject bg = (GameObject)Instantiate(currentMapModel);
				bg.transform.parent = currentMapModel.transform.parent;
				
				Vector3 pos = center;
				if (i % 2 == 0)
				{
					pos.x -= backgroundWidth * (int)((float)i / 2f);
				}
				else
				{
					pos.x += backgroundWidth * (int)((float)i / 2f + 1f);
				}
				
				bg.transform.localPosition = pos;

				bgList.Add(bg);

				BackgroundScroller.AddBG(bg);
			}
		}
		
		// 現在のマップの背景のゲームオブジェクトを生成する。
		void SetCurrentBG(Object bgObj)
		{
			GameObject bgParent = (GameObject)Instantiate(bgObj);
			bgParent.transform.parent = transform;
			bgParent.transform.localPosition = new Vector3(0, 0, 0);
			bgParent.transform.localScale = Vector3.one;
			
			currentMapModel = bgParent.transform.Find("1").gameObject;
			// 生成した時点で毎ウェーブ位置を更新する対象に入れておく。
			bgList.Add(currentMapModel);
			
			BackgroundScroller.AddBG(currentMapModel);

			//存在する場合は2枚目の背景もスクロール対象に入れる
			if (bgParent.transform.Find("2") != null)
			{
				BackgroundScroller.AddBG(bgParent.transform.Find("2").gameObject);
			}
			
			// Speeds are stored in the scale of a child named "scroll": x sets the middle layer
			// speed and y the far layer speed.
			Transform speed = bgParent.transform.Find("scroll");
			if (speed != null)
			{
				BackgroundScroller.MiddleScrollSpeed	= speed.transform.localScale.x;
				BackgroundScroller.FarScrollSpeed		= speed.transform.localScale.y;
			}
			
			//境界ライン
			BoxCollider2D[] cols = bgParent.GetComponentsInChildren<BoxCollider2D>();
			// Every box collider component is removed; objects whose name's Left(1) is "L" or "R"
			// become the wall objects that Generate then destroys.
			for (int i = 0; i < cols.Length; i++)
			{
				if (cols[i].gameObject.name.Left(1) == "L")
				{
					LeftWallObj = cols[i].transform;
				}
				else if (cols[i].gameObject.name.Left(1) == "R")
				{
					RightWallObj = cols[i].transform;
				}

				Destroy(cols[i]);
				
			}
		}
	}
}
