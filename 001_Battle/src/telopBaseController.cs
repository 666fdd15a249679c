using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Telop base controller.
/// </summary>
public class telopBaseController : MonoBehaviourCustom
{
	//名前を表示させるText
	[SerializeField]
	private Text nameText;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="userName">User name.</param>
	public void Init(string userName)
	{
		string str = nameText.text;
		// The prefab text carries "???" as the name placeholder; calling Init twice finds no
		// placeholder the second time.
		nameText.text = str.Replace("???", userName);
	}
}
