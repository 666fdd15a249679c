/*
 * Runs the loading screen shown before battle: a progress slider with percentage text, one
 * progress row per player, and up to four pages of tips. In Awake, DownLoad picks the tips by
 * weighing stored priorities against the leader's job and whether the battle is multiplayer. It
 * then saves the new priorities and starts a Texload coroutine for each page. The page buttons
 * flip between pages, and each page's texture appears once its download finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class LoadingMediumController : MonoBehaviour
	{
		public RawImage TipsImage;
		public GameObject LoadObj;
		public Button RightButton;
		public Button LeftButton;
		public UserLoadUI[] UserLaodUI;
		[SerializeField]
		private Slider PercentSlider;
		[SerializeField]
		private Text PercentText;
		[SerializeField]
		private Text PageText;
		[SerializeField]
		private Text PageMaxText;
		/// <summary>
		/// Current page, counted from 0; maxNum is the page count that DownLoad sets.
		/// </summary>
		private int texNum;
		private int maxNum;
		/// <summary>
		/// One entry per player, keyed by user ID; an entry's PlayerNum selects its UserLaodUI row.
		/// </summary>
		private Dictionary<long, LoadingMediumController.BattlePlayerLoad> battlePlayer = new Dictionary<long, LoadingMediumController.BattlePlayerLoad>();
		/// <summary>
		/// Maps a page index to its tip texture; a page has no entry until its download finishes.
		/// </summary>
		private Dictionary<int, Texture2D> loadTexture = new Dictionary<int, Texture2D>();

		private void Awake()
		{
			// Right moves forward and wraps to page 0 after the last page.
			this.RightButton.onClick.AddListener(delegate
			{
				this.texNum++;
				this.texNum %= this.maxNum;
				this.Pick();
			});
			this.LeftButton.onClick.AddListener(delegate
			{
				// Left steps back and wraps from page 0 to the last page.
				this.texNum--;
				if (this.texNum < 0)
				{
					this.texNum = this.maxNum - 1;
				}
				this.texNum %= this.maxNum;
				this.Pick();
			});
			this.PageText.text = "1";
			this.DownLoad();
		}

		private void Start()
		{
		}

		private void Update()
		{
			// A page without a texture shows the loading object and makes the image clear.
			if (this.TipsImage.texture == null)
			{
				this.LoadObj.SetActive(true);
				this.TipsImage.color = Color.clear;
			}
			else
			{
				this.LoadObj.SetActive(false);
				this.TipsImage.color = Color.white;
			}
		}

		/// <summary>
		/// parcent is a fraction: the slider takes it as given, while the text caps at 100, so 0.5
		/// shows 50.00％.
		/// </summary>
		public void SetPercent(float parcent)
		{
			this.PercentSlider.value = parcent;
			float percent = parcent * 100f;
			if (percent >= 100f)
			{
				percent = 100f;
			}
			this.PercentText.text = Math.Round((double)percent, 2, MidpointRounding.ToEven).ToString("0.00") + "％";
		}

		private void Pick()
		{
			// Shows the current page's texture, or none yet, which Update turns into the loading
			// view.
			this.PageText.text = (this.texNum + 1).ToString();
			if (this.loadTexture.ContainsKey(this.texNum))
			{
				this.TipsImage.texture = this.loadTexture[this.texNum];
			}
			else
			{
				this.TipsImage.texture = null;
			}
		}

		private void DownLoad()
		{
			int job_id = 0;
			int jobGroup = 0;
			GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();
			int leaderUnitID = 0;
			bool isMulti = false;
			// Each party slot from 1 to 4 maps one player ID to that player's unit ID.
			Dictionary<int, Dictionary<long, int>> partyUnits = new Dictionary<int, Dictionary<long, int>>
			{
				{
					1,
					new Dictionary<long, int>
					{
						{
							questData.player1,
							questData.unitId1
						}
					}
				},
				{
					2,
					new Dictionary<long, int>
					{
						{
							questData.player2,
							questData.unitId2
						}
					}
				},
				{
					3,
					new Dictionary<long, int>
					{
						{
							questData.player3,
							questData.unitId3
						}
					}
				},
				{
					4,
					new Dictionary<long, int>
					{
						{
							questData.player4,
							questData.unitId4
						}
					}
				}
			};
			// With leaderIndex 0, job_id and jobGroup stay 0 and isMulti stays false, so only tips
			// without a job or multiplayer limit qualify.
			if (questData.leaderIndex != 0)
			{
				Dictionary<long, int> leaderUnit = partyUnits[questData.leaderIndex];
				// The slot's map holds one entry, so this loop takes its unit ID.
				foreach (int unitID in leaderUnit.Values)
				{
					leaderUnitID = unitID;
				}
				UnitDataModel unitDataModel = CacheManager.UnitMasterData[leaderUnitID.ToString()];
				// Turns the leader's job_id into a tip job code with two steps for each pair of
				// jobs: job 1 gives 2, 2 gives 3, 3 gives 5, 4 gives 6. The tips also match jobGroup,
				// which is 1, 1, 4, 4.
				jobGroup = (unitDataModel.job_id - 1) / 2;
				jobGroup *= 3;
				jobGroup++;
				int jobPairOffset = unitDataModel.job_id % 2;
				jobPairOffset = ((jobPairOffset != 1) ? 2 : 1);
				job_id = jobGroup + jobPairOffset;
				ReturnSoloBattleManager.ReturnSoloBattleData returnSoloBattleData = Singleton<ReturnSoloBattleManager>.Instance.GetReturnSoloBattleData();
				// The battle counts as multiplayer when the return-solo battle data lists players,
				// but quest type 99 always counts as solo.
				if (returnSoloBattleData != null && 0 < returnSoloBattleData.PlayerNum)
				{
					isMulti = true;
				}
				isMulti = ((questData.questType != 99) ? isMulti : false);
			}
			List<TipsMasterDataModel> list = new List<TipsMasterDataModel>();
			List<TipsMasterDataModel> eligibleTips = new List<TipsMasterDataModel>();
			// Works on copies, so priority changes never touch the cached master data.
			foreach (TipsMasterDataModel masterTip in CacheManager.TipsMasterData.Values)
			{
				TipsMasterDataModel item = new TipsMasterDataModel
				{
					id = masterTip.id,
					priority = masterTip.priority,
					job_limit = masterTip.job_limit,
					multi_limit = masterTip.multi_limit
				};
				list.Add(item);
			}
			// Stored priorities are matched to tips by position. An unreadable entry falls back to
			// the master priority of the tip keyed i + 1, which assumes tip IDs run from 1 to n in
			// list order.
			if (PlayerPrefs.GetString("TIPS_DATA", "null") != "null")
			{
				string[] savedPriorities = PlayerPrefs.GetString("TIPS_DATA", "null").Split(new char[]
				{
					','
				});
				for (int i = 0; i < savedPriorities.Length; i++)
				{
					if (list.Count > i)
					{
						if (!int.TryParse(savedPriorities[i], out list[i].priority))
						{
							list[i].priority = CacheManager.TipsMasterData[(i + 1).ToString()].priority;
						}
					}
				}
			}
			for (int j = 0; j < list.Count; j++)
			{
				// Tips that don't apply this time are left out and regain one point, never above
				// their master priority.
				if (!isMulti && list[j].multi_limit == 1)
				{
					if (CacheManager.TipsMasterData[list[j].id.ToString()].priority > list[j].priority)
					{
						list[j].priority++;
					}
				}
				else if (list[j].job_limit != 0 && list[j].job_limit != job_id && list[j].job_limit != jobGroup)
				{
					if (CacheManager.TipsMasterData[list[j].id.ToString()].priority > list[j].priority)
					{
						list[j].priority++;
					}
				}
				else
				{
					eligibleTips.Add(list[j]);
				}
			}
			// Sorts the eligible tips from highest priority down.
			eligibleTips.Sort(delegate(TipsMasterDataModel a, TipsMasterDataModel b)
			{
				return this.tipsSort(a.priority, b.priority);
			});
			// Shown tips lose priority so others come forward: first place loses 10, second 2 and
			// third 1, while every lower one gains 1 up to its master value. For example, a tip
			// with master priority 10 that ranks first drops to 0, then climbs back one point per
			// load while it ranks fourth or lower or doesn't qualify.
			for (int k = 0; k < eligibleTips.Count; k++)
			{
				if (k == 0)
				{
					list[eligibleTips[k].id - 1].priority -= 10;
				}
				else if (k == 1)
				{
					list[eligibleTips[k].id - 1].priority -= 2;
				}
				else if (k == 2)
				{
					list[eligibleTips[k].id - 1].priority--;
				}
				else if (CacheManager.TipsMasterData[eligibleTips[k].id.ToString()].priority > list[eligibleTips[k].id - 1].priority)
				{
					list[eligibleTips[k].id - 1].priority++;
				}
			}
			// At most four pages are offered.
			if (4 <= eligibleTips.Count)
			{
				this.PageMaxText.text = "4";
				this.maxNum = 4;
			}
			else
			{
				this.PageMaxText.text = eligibleTips.Count.ToString();
				this.maxNum = eligibleTips.Count;
			}
			for (int l = 0; l < 4 && l < eligibleTips.Count; l++)
			{
				base.StartCoroutine(this.Texload(l, eligibleTips[l].id));
			}
			string text = string.Empty;
			// Saves the priorities back in list order as a comma-separated string for the next
			// load.
			for (int m = 0; m < list.Count; m++)
			{
				if (m != 0)
				{
					text += ",";
				}
				text += list[m].priority.ToString();
			}
			PlayerPrefs.SetString("TIPS_DATA", text);
			PlayerPrefs.Save();
		}

		private IEnumerator Texload(int pageIndex, int id)
		{
			// IDs are padded to four digits, so 7 gives /Image/Tips/ti0007_tex.
			string path = "/Image/Tips/ti" + string.Format("{0:D4}", id) + "_tex";
			string filePath = string.Empty;
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, filePath))
			{
				// Checks once per frame until the bundle request completes.
				while (!response.IsDone)
				{
					yield return 0;
				}
				if (!this.loadTexture.ContainsKey(pageIndex))
				{
					// The bundle is cast to Texture2D; a result of any other type is stored as
					// null, and the page keeps showing the loader.
					this.loadTexture.Add(pageIndex, (object)response.AssetBundle as Texture2D);
				}
				else
				{
					this.loadTexture[pageIndex] = ((object)response.AssetBundle as Texture2D);
				}
				// Shown at once if the player is already on this page.
				if (pageIndex == this.texNum)
				{
					this.TipsImage.texture = this.loadTexture[this.texNum];
					this.TipsImage.color = Color.white;
				}
			}
			yield break;
		}

		private int tipsSort(int a, int b)
		{
			if (a == b)
			{
				return (UnityEngine.Random.Range(0, 1) != 0) ? -1 : 1;
			}
			// Returns b - a, so higher priorities sort first.
			return b - a;
		}

		private void MaxPageUpdate()
		{
			this.PageMaxText.text = this.loadTexture.Count.ToString();
		}

		public void CreateBattlePlayerLoad(long userID, LoadingMediumController.BattlePlayerLoad data)
		{
			// The first registration wins; later ones with the same user ID are ignored.
			if (this.battlePlayer.ContainsKey(userID))
			{
				return;
			}
			this.battlePlayer.Add(userID, data);
			// Rows are handed out in order of registration, so the first player gets row 0.
			this.battlePlayer[userID].PlayerNum = this.battlePlayer.Count - 1;
			this.PlayerLoadUIUpdate(this.battlePlayer[userID]);
		}

		public void PlayerLoad(long userID, float load)
		{
			if (!this.battlePlayer.ContainsKey(userID))
			{
				return;
			}
			this.battlePlayer[userID].Loading = load;
			this.PlayerLoadUIUpdate(this.battlePlayer[userID]);
		}

		public void PlayerisDisconnect(long userID, bool flag = true)
		{
			if (!this.battlePlayer.ContainsKey(userID))
			{
				return;
			}
			this.battlePlayer[userID].isDisconnect = flag;
			this.PlayerLoadUIUpdate(this.battlePlayer[userID]);
		}

		private void PlayerLoadUIUpdate(LoadingMediumController.BattlePlayerLoad data)
		{
			this.UserLaodUI[data.PlayerNum].UpdateSlider(data);
		}

		/// <summary>
		/// Load state for one player, passed to that player's row through UpdateSlider.
		/// </summary>
		public class BattlePlayerLoad
		{
			public bool isDisconnect;
			public string UserName;
			public Color PlayerColor;
			public float Loading;
			public int PlayerNum;
		}
	}
}
