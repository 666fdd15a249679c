/*
 * Fills one policy row from the guild policy master record for its id, tinting the background with
 * the record's r, g and b at full opacity, and forwards toggle changes to a callback from the
 * caller. Init locks a row while it is ticked and reports its id; Init2 only reports ticks.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
	public class GuildCreatePolicySettingListBaseController : MonoBehaviourCustom
	{
		public Text thisText;
		public Toggle thisToggle;
		public Image BaseImage;
		public int my_id;

		public void Init(int id,System.Action<int> action)
		{
			//settext
			thisText.text = CacheManager.GuildPolicyMasterData[id.ToString()].name;
			Color32 c = new Color32();
			c.r = (byte)CacheManager.GuildPolicyMasterData[id.ToString()].r;
			c.g = (byte)CacheManager.GuildPolicyMasterData[id.ToString()].g;
			c.b = (byte)CacheManager.GuildPolicyMasterData[id.ToString()].b;
			c.a = 255;
			BaseImage.color = c;

			my_id = id;

			// A ticked row is made non-interactable so the user cannot untick it directly; it
			// becomes interactable again only when other code sets it off.
			thisToggle.OnValueChangedAsObservable().Subscribe (a =>{
				if(a == true){
					thisToggle.interactable = false;
					action(my_id);
				}else{
					thisToggle.interactable = true;
				}
			}).AddTo(this);
		}

		public void Init2(int id,System.Action<int> action)
		{
			//settext
			thisText.text = CacheManager.GuildPolicyMasterData[id.ToString()].name;
			Color32 c = new Color32();
			c.r = (byte)CacheManager.GuildPolicyMasterData[id.ToString()].r;
			c.g = (byte)CacheManager.GuildPolicyMasterData[id.ToString()].g;
			c.b = (byte)CacheManager.GuildPolicyMasterData[id.ToString()].b;
			c.a = 255;
			BaseImage.color = c;

			my_id = id;

			// Reacts only to a switch to on and leaves interactable untouched.
			thisToggle.OnValueChangedAsObservable().Subscribe (a =>{
				if(a == true){
					action(my_id);
				}
			}).AddTo(this);
		}
	}
}
