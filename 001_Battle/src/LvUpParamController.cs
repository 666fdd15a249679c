using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 魔王ステータス変動表示　
/// </summary>
public class LvUpParamController : MonoBehaviourCustom
{
	/// <summary>
	/// Shows the HP and attack gains; both always get a leading plus sign, so a negative value
	/// would read as "+-".
	/// </summary>
	public Text UpHpText;
	public Text UpAtkText;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}



	public void SetData(int addHp, int addAtk)
	{
		UpHpText.text = "+" + addHp.ToString();
		UpAtkText.text = "+" + addAtk.ToString();
	}

}
