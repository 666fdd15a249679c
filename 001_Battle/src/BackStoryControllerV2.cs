/*
 * Fills a scroll content object with back-story text for one unit, read from the cached story
 * master, which is keyed by unit id and then by entry numbers "1" to Count. SetBackStory goes
 * through InitMaster, which creates one text object per entry in key order.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class BackStoryControllerV2 : MonoBehaviourCustom {

	public GameObject Content;
	public GameObject BackStoryTextPre;
	public Button BackButton;

	// 改ページするときの1行ぶんの文字数
	public int TextCount;

	public void SetBackStory(int Unit_id)
	{
		InitMaster(Unit_id);
	}

	/// <summary>
	/// Joins every entry, then cuts a page at the first newline past TextCount times the page
	/// number. With TextCount 100, the first cut falls at the first newline after index 100 and the
	/// next after index 200. Any leftover text becomes the last page.
	/// </summary>
	private void Init(int Unit_id)
	{
		string text = string.Empty;
		int sentence = 1;
		bool isPaging = false;
		string tempText = string.Empty;
		for(int i = 1; i < CacheManager.UnitStoryMasterData[Unit_id.ToString()].Count + 1; i++)
		{
			text += CacheManager.UnitStoryMasterData[Unit_id.ToString()][i.ToString()].story;
		}

		for(int i = 0; i < text.Length; i++)
		{
			tempText += text[i];
			if(TextCount * sentence < i && !isPaging)
			{
				isPaging = true;
			}
			if(isPaging && text[i] == '\n')
			{
				InstanceBackStory(tempText);
				tempText = string.Empty;
				isPaging = false;
				sentence++;
			}
		}

		if(tempText != string.Empty)
		{
			InstanceBackStory(tempText);
		}
	}

	private void InitMaster(int Unit_id)
	{
		for(int i = 1; i < CacheManager.UnitStoryMasterData[Unit_id.ToString()].Count + 1; i++)
		{
			InstanceBackStory(CacheManager.UnitStoryMasterData[Unit_id.ToString()][i.ToString()].story);
		}
	}

	private void InstanceBackStory(string text)
	{
		GameObject obj = (GameObject)Instantiate(BackStoryTextPre);
		obj.transform.SetParent(Content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		obj.GetComponent<Text>().text = text;
	}
}
