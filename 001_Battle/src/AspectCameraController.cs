/*
 * Fits the camera viewport to a fixed target aspect ratio, 1136 by 640 by default, by setting its
 * normalized rect once at Start. Screens wider than the target get bars left and right, and taller
 * screens get bars at the top and bottom.
 */
using Battle;
using UnityEngine;
using UnityEngine.UI;

public class AspectCameraController : MonoBehaviourCustom
{
	/// <summary>
	/// Only read by IsSameAspect.
	/// </summary>
	float aspectRate;
	Camera _camera;
	public CanvasScaler _scaler;
	public Vector2 aspect = new Vector2(1136f, 640f);

	float calc;
	float difference;

	void Start()
	{
		//設定したいアス比の横幅、縦幅をカメラのrectに渡せる形に変換
		aspectRate = (aspect.x / aspect.y);
		//スクリプトがアタッチされているカメラを取得
		_camera = GetComponent<Camera>();

		// Runs once, so later changes in screen size do not update the rect.
		UpdateScreenRate();


	}



	//アスペクト比の計算
	private void UpdateScreenRate()
	{
		//設定したアスペクト比を画面の縦横比率に変換する
		float aspectRation = aspect.y / aspect.x;
		//スクリーンの縦横比率を計算する
		float screenRatio = (float)Screen.height / (float)Screen.width;

		//---------------------------------------------------
		//画面が設定したアスペクト比より横長の場合
		if (aspectRation > screenRatio)
		{
			//端末・エディタの画面の縦横比での横長によるpixの倍率
			float longRate = screenRatio / (aspectRation);
			//設定したアスペクト比を端末画面に変換した際の横幅
			calc = (aspect.x / aspect.y) * Screen.height;
			//設定したアスペクト比を端末画面に変換した際の横幅と画面の横幅の差を絶対値で出す
			difference = Mathf.Abs(calc - Screen.width);

			// When the difference is below the aspect value, about 1.77 pixels for 1136 by 640,
			// the rect is rescaled by calc / width. Example: 2436 by 1125 gives longRate 0.82 and
			// difference 439, so the rect starts at x 0.09 with width 0.82.
			if (difference > 0 && difference < (aspect.x / aspect.y))
			{
				_camera.rect = new Rect(((1 - longRate) * 0.5f) * (calc / Screen.width), 0, longRate * (calc / Screen.width), 1);
			}
			else
				_camera.rect = new Rect((1 - longRate) * 0.5f, 0, longRate, 1);
		}
		//---------------------------------------------------
		//画面が設定したアスペクト比より縦長の場合
		else
		{
			//端末・エディタの画面の縦横比での縦長によるpixの倍率
			float landRate = aspectRation / screenRatio;
			//設定したアスペクト比を端末画面に変換した際の縦幅
			calc = (aspect.y / aspect.x) * Screen.width;
			//設定したアスペクト比を端末画面に変換した際の縦幅と画面の縦幅の差を絶対値で出す
			difference = Mathf.Abs(calc - Screen.height);

			if (difference > 0 && difference <= (aspect.y / aspect.x))
			{
				_camera.rect = new Rect(0, ((1 - landRate) * 0.5f) * (calc / Screen.height), 1, landRate * (calc / Screen.height));
			}
			else
				_camera.rect = new Rect(0, (1 - landRate) * 0.5f, 1, landRate);
		}
	}

	//比率が変わったかの確認
	bool IsSameAspect()
	{
		// True while the camera aspect still equals the target.
		return _camera.aspect == aspectRate;
	}
}
