/*
 * Scrolls a Text leftwards like a ticker when it holds more than four characters. After a
 * two-second pause the text moves a fixed step each frame until it passes a computed left edge. It
 * then jumps back to the right start, pauses again and repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITextMoveController : MonoBehaviour
{
	//文字列追いかけ表示処理
	//左から右に文字が続いて表示されるメッセージです。テキストの開始位置とテキスト消す位置（テキスト長さ＋空白10幅＋テキストのフォントサイズ）。


	//移動速度
	const float speed = 20.0f;
	//フレームレートで割った値になる
	//開始文字数
	const int 	maxLength = 4;
	//余白のサイズ
	const float	extra = 10.0f;

	//開始までの待機時間
	const float	delay = 2.0f;
	
	public Text		MoveText;
	bool	IsStop;
	
	
	// Use this for initialization
	public void Start () {
		//一旦全部なくして
		StopCoroutine("TextMoveCoroutine");
		if(MoveText.text.Length > maxLength)
		{
			//キャラ数別で動かしてるかどうか
			StartCoroutine("TextMoveCoroutine");
		}
	}
	
	
	IEnumerator TextMoveCoroutine()
	{
		yield return new WaitForSeconds(delay);
		
		// For example, with a width of 200 and 8 characters at font size 20, the stop position is
		// -(10 + 200 + 160) = -370.
		float def = extra;
		//止まる位置（左端から）
		//  余白＋テキストの横の長さ＋空白の間幅＋テキストの開始位置
		float total = (def 
		               + MoveText.GetComponent<RectTransform>().sizeDelta.x
		               + MoveText.text.Length * MoveText.fontSize) * -1.0f;
		while (true)
		{
			if (IsStop)
			{
				break;
			}

			if (MoveText.transform.localPosition.x <= total)
			{
				MoveText.transform.localPosition = new Vector3(def, MoveText.transform.localPosition.y, 0.0f);

				yield return new WaitForSeconds(delay);
			}
			else
			{
				// Moves speed/targetFrameRate each frame, so at 60 fps that is 20/60 ≈ 0.33 units
				// a frame, about 20 units a second.
				MoveText.transform.localPosition = new Vector3(MoveText.transform.localPosition.x - speed / Application.targetFrameRate, MoveText.transform.localPosition.y, 0.0f);

				//1F待ちます
				yield return 0;
			}
		}
	}
}
