/*
 * Parallax scrolling for the background: every frame, the camera's x movement since the last
 * frame, times a per-layer speed, is added to each registered tile's middle01 and far01 children.
 * With speeds 0.2 and 0.4, a 1-unit camera move shifts middle layers 0.2 and far layers 0.4 along
 * with the camera, so far layers drift across the screen more slowly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GachaItem
{
	public class GachaItemBackgroundScroller : MonoBehaviourCustom
	{
		private Transform cameraTransform;
		private List<Transform> middleBGList = new List<Transform>();
		private List<Transform> farBGList = new List<Transform>();
		private float oldPositionX;
		private float moveDistance;

		[SerializeField, Range(0f,1f)]
		public float MiddleScrollSpeed = 0.2f;
		[SerializeField, Range(0f,1f)]
		public float FarScrollSpeed = 0.4f;
		
		void Start ()
		{
			cameraTransform = Camera.main.transform;
			oldPositionX = cameraTransform.position.x;
		}
		
		void Update ()
		{
			moveDistance = cameraTransform.position.x - oldPositionX;
			//動いてなければ処理しない
			if (moveDistance == 0) return;

			middleBGList.ForEach(bg => bg.localPosition += new Vector3(moveDistance * MiddleScrollSpeed, 0, 0));

			farBGList.ForEach(bg => bg.localPosition += new Vector3(moveDistance * FarScrollSpeed, 0, 0));
			
			oldPositionX = cameraTransform.position.x;
		}

		public void AddBG(GameObject bg)
		{
			Transform middle = bg.transform.Find("middle01");
			middleBGList.Add(middle);
			
			Transform far = bg.transform.Find("far01");
			farBGList.Add(far);
		}
	}
}
