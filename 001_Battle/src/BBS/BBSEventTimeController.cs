/*
 * Shows a countdown from setTime seconds, measured in real time since startup so time scale has no
 * effect. Init starts it by subscribing a per-frame update tied to this GameObject. The update
 * shows the remaining time in the largest unit that fits and stores the remaining seconds in
 * saveTime.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

namespace BBS
{
	public class BBSEventTimeController : MonoBehaviour
	{
		public int setTime;

		public Text timeText;
		public Text timeMeasureText;

		private float time;
		public bool isEnd;
		public float saveTime;

		private float start; 
		
		public void Init()
		{
			this.time = this.setTime;
			
			isEnd = false;
			start = Time.realtimeSinceStartup;

			this.UpdateAsObservable().Where(_ => this.timeText != null).Subscribe(_ =>
			{
				float diff = Time.realtimeSinceStartup - this.start;

				// Example: with setTime 7200 and 30.5 s elapsed, the result is 7200-30 = 7170,
				// which integer division shows as 1 hour.
				int second = (int)this.time - (int)diff;
				saveTime = second;

				if(second >= 86400)
				{
					int d = second/86400;
					timeText.text = d.ToString();
					timeMeasureText.text = "日";
				}
				else if(second >= 3600)
				{
					int h = second/3600;
					timeText.text = h.ToString();
					timeMeasureText.text = "時間";
				}
				else if(second >= 60)
				{
					int m = second/60;
					timeText.text = m.ToString();
					timeMeasureText.text = "分";
				}
				else
				{
					if(second <= 0)
					{
						second = 0;
					}

					timeText.text=second.ToString();
					timeMeasureText.text = "秒";
				}
				
				
			}).AddTo(this.gameObject);
			
			this.timeText.gameObject.SetActive(true);
		}
		
	}
}
