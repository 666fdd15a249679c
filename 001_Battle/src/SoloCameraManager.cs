/*
 * On the object flagged as the background camera, each LateUpdate recomputes the scroll limits in
 * SoloData from the map sizes and this camera's orthographic size. It then clamps the World
 * RectTransform into the max limits, matches the player camera's size and moves the Player onto
 * the World. The limits are written whenever the camera exists, and later steps are skipped when
 * World, its RectTransform or Player is missing.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.UI;
using Solo;
using DG.Tweening;

public class SoloCameraManager : MonoBehaviourCustom {

	public Camera BgCamera;
	public Camera PlayerCamera;

	public bool isBgCamera = false;

	private Camera MyCamera;
	private RectTransform MyRt;

	private void LateUpdate()
	{

		if (!isBgCamera)
		{
			return;
		}

		if (MyCamera == null)
		{
			MyCamera = GetComponent<Camera>();
		}

		if (MyCamera == null)
		{
			return;
		}

		// The int cast covers only MapWidth / 2, so the result stays fractional; MapWidth 2000,
		// DispWidth 1137.8 and size 5 give 1000 - 1137.8 * 5 / 5 / 2 = 431.1, and a larger size
		// lowers it.
		Singleton<SoloData>.Instance.widthLimit = (int)
			(Singleton<SoloData>.Instance.MapWidth / 2) - Singleton<SoloData>.Instance.DispWidth * MyCamera.orthographicSize / 5.0f / 2.0f;

		Singleton<SoloData>.Instance.heightLimit = (int)
			( Singleton<SoloData>.Instance.MapHeight / 2) - (640.0f * MyCamera.orthographicSize / 5.0f / 2.0f);

		Singleton<SoloData>.Instance.widthMaxLimit = (int)
			(Singleton<SoloData>.Instance.MapOutWidth / 2) - Singleton<SoloData>.Instance.DispWidth * MyCamera.orthographicSize / 5.0f / 2.0f;

		Singleton<SoloData>.Instance.heightMaxLimit = (int)
			(Singleton<SoloData>.Instance.MapOutHeight / 2) - (640.0f * MyCamera.orthographicSize / 5.0f / 2.0f);


		if (Singleton<SoloObject>.Instance.World == null)
		{
			return;
		}

		if (MyRt == null)
		{
			MyRt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
		}

		if (MyRt == null)
		{
			return;
		}

		// Keeps x within ±widthMaxLimit and y within ±heightMaxLimit, and widthLimit and
		// heightLimit are only stored here.
		if (MyRt.localPosition.x > Singleton<SoloData>.Instance.widthMaxLimit)
		{
			MyRt.localPosition = new Vector3(Singleton<SoloData>.Instance.widthMaxLimit, MyRt.localPosition.y, MyRt.localPosition.z);
		}
		else if (MyRt.localPosition.x < -Singleton<SoloData>.Instance.widthMaxLimit)
		{
			MyRt.localPosition = new Vector3(-Singleton<SoloData>.Instance.widthMaxLimit, MyRt.localPosition.y, MyRt.localPosition.z);
		}

		if (MyRt.localPosition.y > Singleton<SoloData>.Instance.heightMaxLimit)
		{
			MyRt.localPosition = new Vector3(MyRt.localPosition.x, Singleton<SoloData>.Instance.heightMaxLimit, MyRt.localPosition.z);
		}
		else if (MyRt.localPosition.y < -Singleton<SoloData>.Instance.heightMaxLimit)
		{
			MyRt.localPosition = new Vector3(MyRt.localPosition.x, -Singleton<SoloData>.Instance.heightMaxLimit, MyRt.localPosition.z);
		}


		if (Singleton<SoloObject>.Instance.Player == null)
		{
			return;
		}

		// Keeps the player camera's zoom equal to BgCamera's, then places the Player at the
		// World's world-space position.
		PlayerCamera.orthographicSize = BgCamera.orthographicSize;
		Singleton<SoloObject>.Instance.Player.transform.position = MyRt.position;
	}
}
