using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Sits on the first letter of a word with ruby and writes the ruby above the word's letters, in half-size letters.
public class AdventureRubyController : MonoBehaviourCustom
{
	public IEnumerator CreateRuby(Transform parent, string rubyText, int rubyLen, float alphaTime)
	{
		int fontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;
		float rubySize = fontSize / 2f;
		Vector2 basePos = GetComponent<RectTransform>().anchoredPosition;
		// The base letters are placed by their centres, one font size apart.
		float centerX = basePos.x + fontSize * (rubyLen - 1) / 2f;
		float startX = centerX - rubySize * rubyText.Length / 2f + rubySize / 2f;
		for (int i = 0; i < rubyText.Length; i++)
		{
			GameObject go = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TextPre);
			go.transform.SetParent(parent);
			RectTransform rt = go.GetComponent<RectTransform>();
			rt.localScale = Vector3.one;
			rt.anchoredPosition = new Vector2(startX + rubySize * i, basePos.y + fontSize / 2f + rubySize / 2f);
			Text text = go.GetComponent<Text>();
			text.text = rubyText[i].ToString();
			text.fontSize = (int)rubySize;
			text.color = Singleton<AdventureController>.Instance.ctrlData.currentFontColor;
			if (alphaTime != -1f)
			{
				go.GetComponent<AdventureFontAlpha>().time = alphaTime;
			}
			// The ruby is spread over the time the base letters take to appear.
			if (!Singleton<AdventureController>.Instance.ctrlData.isCut && i < rubyText.Length - 1)
			{
				yield return new WaitForSeconds(Singleton<AdventureController>.Instance.ctrlData.ScenrioSpeed * rubyLen / rubyText.Length);
			}
		}
	}
}
