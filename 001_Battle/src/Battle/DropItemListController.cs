/*
 * Reveals battle-result reward icons one slot at a time, using a fixed array of slot objects that
 * each carry a DropItemObject holding an asset type, counts and multiplier factors. Most reveals
 * come as a pair: a Start method and an End method. The Start method stores a private coroutine in
 * the shared Coroutine field and yields until it ends. The End method applies the same final
 * visuals at once, and for the reveal passes it also sets the Animator TapSkipFlag. Any Stop
 * method halts whatever coroutine that field holds at the time. Drop passes turn a page number
 * into a range of global reward indices, while special-reward passes scan slots from zero and pick
 * them by bonus type. Each pass calls its action callback after its loop ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class DropItemListController : MonoBehaviour
	{
		/// <summary>
		/// Holds the most recently started production iterator. Every Start method overwrites it,
		/// and every Stop method halts it and sets it to null, so only the latest production can be
		/// stopped through this field.
		/// </summary>
		private IEnumerator Coroutine;

		/// <summary>
		/// Supplies the page size MaxNum, the drop count dropCnt and the pause lengths that the
		/// passes below read on every loop.
		/// </summary>
		public BattleResultMissionItemController ctrlMissionItem;

		/// <summary>
		/// One Material shared by all slots. Its _MainTex is reset to whiteTex before each slot is
		/// shown, so the reset affects every renderer that uses this material.
		/// </summary>
		public Material ItemMat;

		public Texture whiteTex;

		/// <summary>
		/// Slot objects, each expected to carry a DropItemObject. The array length caps how many
		/// slots any pass touches. The initializer gives ten empty entries, and Unity replaces them
		/// with the serialized inspector value.
		/// </summary>
		public GameObject[] DropItems = new GameObject[10];

		/// <summary>
		/// Coroutine wrapper. It assigns the drop reveal iterator to Coroutine before starting it,
		/// so any Stop method can reach it, and then yields until it finishes. Because this is an
		/// iterator, nothing runs until a caller iterates it, for example by passing it to
		/// StartCoroutine.
		/// </summary>
		public IEnumerator StartProduction(int num, Action action)
		{
			this.Coroutine = this.ProductionCoroutine(num, action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Reveals one page of normal and guild drops. i is the global reward index and cnt is the
		/// slot within DropItems. For example, with MaxNum 10, num 1, dropCnt 13 and two guild
		/// rewards, i runs from 10 to 14 and slots 0 to 4 are filled.
		/// </summary>
		private IEnumerator ProductionCoroutine(int num, Action action)
		{
			int cnt = 0;
			// Pages are MaxNum rewards wide, so num 0 starts at index 0 and num 2 starts at 2 *
			// MaxNum.
			int i = this.ctrlMissionItem.MaxNum * num;
			// The bound is read again from the singleton on each loop check, so if GuildRewardList
			// changes during a pause, the number of slots shown changes with it.
			while (i < this.ctrlMissionItem.dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count)
			{
				// Ends the pass once every slot has been used, even when the page holds more
				// rewards than there are slots.
				if (cnt >= this.DropItems.Length)
				{
					break;
				}
				// In this pass the sound plays before the slot appears; the special-reward reveals
				// play it after the icon request.
				Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
				this.ItemMat.SetTexture("_MainTex", this.whiteTex);
				// Only the inner DropItemRoot is switched on here. Unity shows a child only while
				// its parents are active, so the slot object itself must already be active for
				// this to show.
				this.DropItems[cnt].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
				// Fixed 0.3 s gap between showing the root and filling in the count and icon.
				yield return new WaitForSeconds(0.3f);
				// Count rule shared by all reveal passes. Asset type 7 with a nonzero
				// MyAddAssetType that differs from it shows the Tear label with MyAddAssetCount.
				// Otherwise a count above 1 shows BonusNum_2, for example "x3", and a count of 1
				// or less shows no number.
				if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType == 7)
				{
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType != this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType)
					{
						this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(true);
						this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
					}
					else if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						// Switching BonusNum_2 off before setting its text makes the later
						// SetActive(true) a fresh activation even if it was already showing, so
						// its components run their enable logic again.
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						// NumText is found by name under BonusNum_2. FindChild returns null when
						// no child has that name, and then the GetComponent call on it fails.
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
				}
				else if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
				{
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount.ToString();
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
				}
				// Engram is hidden and the icon is set only after the count, so all three changes
				// land after the 0.3 s gap.
				this.DropItems[cnt].GetComponent<DropItemObject>().Engram.SetActive(false);
				// The icon is chosen by MyAssetType and MyAssetID and written into the RawImage on
				// DropItem.
				GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[cnt].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType, this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID, true);
				// The per-slot pause comes from dropItemProductionTime, so one slot takes about
				// 0.3 s plus that value. Five slots at 0.5 s each take roughly 4 s.
				yield return new WaitForSeconds(this.ctrlMissionItem.dropItemProductionTime);
				cnt++;
				i++;
			}
			// Runs only when the loop ends by itself. A run halted through a Stop method never
			// reaches this call, while the End methods call their action themselves.
			action();
			yield break;
		}

		/// <summary>
		/// Halts whichever production is stored in Coroutine, not only the drop reveal. It then
		/// sets the field to null, so a second call does nothing.
		/// </summary>
		public void StopProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Skip path for the drop reveal. It walks the same index range as ProductionCoroutine but
		/// with no waits or sound, leaves each slot in its final state, then calls action before
		/// returning.
		/// </summary>
		public void EndProduction(int num, Action action)
		{
			int cnt = 0;
			// If num puts the start at or past the total, the loop runs zero times and only action
			// is called. For example, MaxNum 10 and num 2 with 15 rewards starts at 20.
			for (int i = this.ctrlMissionItem.MaxNum * num; i < this.ctrlMissionItem.dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count; i++)
			{
				if (cnt >= this.DropItems.Length)
				{
					break;
				}
				// component and the repeated GetComponent calls below all refer to the same
				// DropItemObject on this slot.
				DropItemObject component = this.DropItems[cnt].GetComponent<DropItemObject>();
				this.ItemMat.SetTexture("_MainTex", this.whiteTex);
				component.DropItemRoot.SetActive(true);
				// Engram is hidden before the counts are set, the reverse of the timed order. No
				// frame passes inside this synchronous loop, so the order makes no visible
				// difference.
				component.Engram.SetActive(false);
				if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType == 7)
				{
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType != this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType)
					{
						this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(true);
						this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
					}
					else if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						// There is no off/on toggle here. BonusNum_2 is only switched on, so a
						// label that was already active just gets its new text.
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
				}
				else if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
				{
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount.ToString();
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
				}
				// Only the reveal End methods set the TapSkipFlag bool on the root's Animator; the
				// timed coroutines never touch it. DropItemRoot must carry an Animator for this
				// call to succeed.
				component.DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
				GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[cnt].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType, this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID, true);
				cnt++;
			}
			// Called synchronously after every slot in range has been updated, including when the
			// range was empty.
			action();
		}

		/// <summary>
		/// Switches on BonusEffDecision for every slot in DropItems, not just those the next pass
		/// will reach. The room-master and drop-item bonus passes switch it off only for slots
		/// inside their range, so slots beyond it stay on.
		/// </summary>
		public void RoomMasterBonusInit()
		{
			for (int i = 0; i < this.DropItems.Length; i++)
			{
				this.DropItems[i].GetComponent<DropItemObject>().BonusEffDecision.SetActive(true);
			}
		}

		/// <summary>
		/// Same wrapper pattern as StartProduction, storing the room-master bonus iterator in the
		/// shared field so a Stop method can halt it.
		/// </summary>
		public IEnumerator StartRoomMasterBonusProduction(int num, Action action)
		{
			this.Coroutine = this.RoomMasterBonusProduction(num, action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Applies the room-master multiplier to one page of slots, one slot every 0.1 s. Its bound
		/// adds the event, guild, weapon and skin special lists to dropCnt, so it can cover more
		/// indices than the plain drop reveal.
		/// </summary>
		private IEnumerator RoomMasterBonusProduction(int num, Action action)
		{
			int cnt = 0;
			int i = this.ctrlMissionItem.MaxNum * num;
			// For example, dropCnt 5 with one event, two guild, no weapon and one skin reward
			// gives a bound of 9, so page 0 with MaxNum 10 visits slots 0 to 8.
			while (i < this.ctrlMissionItem.dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
			{
				if (cnt >= this.DropItems.Length)
				{
					break;
				}
				// BonusEffDecision is cleared for each slot visited, whether or not its factor
				// changes the numbers.
				this.DropItems[cnt].GetComponent<DropItemObject>().BonusEffDecision.SetActive(false);
				// Factors of 0 or 1 leave the slot's numbers as they are; only a factor of 2 or
				// more rewrites them.
				if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor > 1)
				{
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType != this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(false);
							// The Tear value becomes MyAddAssetCount times the factor, so 5 with
							// factor 2 shows 10. The off/on toggle around it re-triggers Tear's
							// activation.
							this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor).ToString();
							this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(true);
						}
						else
						{
							this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
							// A count of 1 or less shows the bare factor, so count 1 with factor 3
							// gives x3, while count 4 with factor 3 gives x12.
							int bNum = 0;
							if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
							{
								bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
							}
							else
							{
								bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
							}
							this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
							this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else
					{
						// The same multiplier rule applies to every asset type other than 7.
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						int bNum = 0;
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
						}
						else
						{
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
						}
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
				}
				// The 0.1 s pause applies to every slot visited, including those with no
				// multiplier, so runtime is about 0.1 s per slot in range.
				yield return new WaitForSeconds(0.1f);
				cnt++;
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Skip path for the room-master pass. It makes the same per-slot updates over the same
		/// range without any pause, then calls action.
		/// </summary>
		public void EndRoomMasterBonusProduction(int num, Action action)
		{
			int cnt = 0;
			// The bound matches RoomMasterBonusProduction, so the timed and skip paths touch the
			// same slots.
			for (int i = this.ctrlMissionItem.MaxNum * num; i < this.ctrlMissionItem.dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count; i++)
			{
				if (cnt >= this.DropItems.Length)
				{
					break;
				}
				this.DropItems[cnt].GetComponent<DropItemObject>().BonusEffDecision.SetActive(false);
				if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor > 1)
				{
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType != this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType)
						{
							// Even without a frame in between, the off/on pair disables and
							// re-enables Tear within this call, so its enable logic runs again.
							this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(false);
							this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor).ToString();
							this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(true);
						}
						else
						{
							this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
							int bNum = 0;
							if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
							{
								bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
							}
							else
							{
								bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
							}
							this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
							this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else
					{
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						int bNum = 0;
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
						}
						else
						{
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
						}
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
				}
				cnt++;
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the drop-item bonus iterator in the shared Coroutine field and waits
		/// for it.
		/// </summary>
		public IEnumerator StartDropItemBonusProduction(int num, Action action)
		{
			this.Coroutine = this.DropItemBonusProduction(num, action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Applies the item factor, on top of any room-master factor, over the same index range as
		/// the room-master pass. There is no factor or count threshold: every visited slot gets a
		/// product written, so count 1 with MyItemFactor 2 shows x2.
		/// </summary>
		private IEnumerator DropItemBonusProduction(int num, Action action)
		{
			int cnt = 0;
			int i = this.ctrlMissionItem.MaxNum * num;
			while (i < this.ctrlMissionItem.dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
			{
				if (cnt >= this.DropItems.Length)
				{
					break;
				}
				this.DropItems[cnt].GetComponent<DropItemObject>().BonusEffDecision.SetActive(false);
				if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType == 7)
				{
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType != this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType)
					{
						this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(false);
						// A room factor of 0 leaves it out of the product. Add count 3 with item
						// factor 2 shows 6, while a room factor of 2 on top gives 12.
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor == 0)
						{
							this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor).ToString();
						}
						else
						{
							this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor).ToString();
						}
						this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(true);
					}
					else
					{
						// The starting value 2 is always replaced by one of the two branches
						// below.
						int bNum = 2;
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor == 0)
						{
							// For example, count 2, room factor 0 and item factor 3 give x6, while
							// count 2, room factor 2 and item factor 3 give x12.
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
						}
						else
						{
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
						}
						// The product goes to BonusNum_4, a separate label from the BonusNum_2 set
						// by the earlier passes.
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.SetActive(true);
						// BonusNum_4 shows for 0.1 s before BonusNum_2 is hidden, so both labels
						// are visible briefly. The Tear branch has no such pause.
						yield return new WaitForSeconds(0.1f);
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
					}
				}
				else
				{
					int bNum = 2;
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor == 0)
					{
						bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
					}
					else
					{
						bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
					}
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.SetActive(true);
					yield return new WaitForSeconds(0.1f);
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
				}
				// Waits one frame after every slot, in addition to the 0.1 s wait in the branches
				// that show BonusNum_4.
				yield return 0;
				cnt++;
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Skip path for the drop-item bonus. It writes the same products, shows BonusNum_4 and
		/// hides BonusNum_2 in one step, then calls action.
		/// </summary>
		public void EndDropItemBonusProduction(int num, Action action)
		{
			int cnt = 0;
			for (int i = this.ctrlMissionItem.MaxNum * num; i < this.ctrlMissionItem.dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count; i++)
			{
				if (cnt >= this.DropItems.Length)
				{
					break;
				}
				this.DropItems[cnt].GetComponent<DropItemObject>().BonusEffDecision.SetActive(false);
				if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType == 7)
				{
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType != this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType)
					{
						this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(false);
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor == 0)
						{
							this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor).ToString();
						}
						else
						{
							this.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = (this.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor).ToString();
						}
						this.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(true);
					}
					else
					{
						int bNum = 2;
						if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor == 0)
						{
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
						}
						else
						{
							bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
						}
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.SetActive(true);
						this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
					}
				}
				else
				{
					int bNum = 2;
					if (this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor == 0)
					{
						bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
					}
					else
					{
						bNum = this.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount * this.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor * this.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
					}
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.transform.FindChild("NumText").GetComponent<Text>().text = "x" + bNum.ToString();
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.SetActive(true);
					this.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
				}
				cnt++;
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the event-collect set iterator in the shared field so a Stop method
		/// can halt it.
		/// </summary>
		public IEnumerator StartSetEventCollectSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.SetEventCollectSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Activates the whole slot object for each event-collect special reward, one at a time.
		/// Unlike the drop passes, it scans from slot 0 up to MaxNum with no page offset, counting
		/// admitted slots until that count reaches EventCollectSpecialRewardList.Count.
		/// </summary>
		private IEnumerator SetEventCollectSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				// Ends at whichever comes first: the slot array runs out, or as many slots have
				// been activated as the list has entries. With an empty list the loop ends at once
				// and only action runs.
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count)
				{
					break;
				}
				// Admits any bonus type other than Drop, GuildReward, WeaponSpecialReward,
				// SkinSpecialReward and None, so EventCollectSpecialReward slots pass.
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					// Activates the slot GameObject itself, which is the parent of the
					// DropItemRoot that the reveal pass later switches on.
					this.DropItems[i].SetActive(true);
					cnt++;
					// The wait follows admitted slots only, so skipped slots cost no time.
					yield return new WaitForSeconds(this.ctrlMissionItem.SetEventCollectSpecialRewardProductionTime);
				}
				// i advances for every slot, while cnt advances only for admitted ones. With slot
				// types Drop, Event, Drop, Event and two event rewards, slots 1 and 3 are
				// activated.
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Identical to the other Stop methods: it halts whatever is stored in Coroutine at the
		/// time and sets the field to null.
		/// </summary>
		public void StopSetEventCollectSpecialRewardProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Activates the same slots as the event-collect set coroutine, all in one call, then calls
		/// action.
		/// </summary>
		public void EndSetEventCollectSpecialRewardProduction(Action action)
		{
			int cnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].SetActive(true);
					cnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the event-collect reveal iterator in the shared field and waits for
		/// it.
		/// </summary>
		public IEnumerator StartEventCollectSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.EventCollectSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Reveals each event-collect slot in turn. It shows DropItemRoot, waits 0.3 s, fills in
		/// the count, hides Engram, loads the icon, plays RuneGet and waits
		/// EventCollectSpecialRewardProductionTime. The filter and stop count match the set pass,
		/// so it visits the slots that pass activated.
		/// </summary>
		private IEnumerator EventCollectSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					yield return new WaitForSeconds(0.3f);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					// Here the sound comes after the icon request, the reverse of the drop
					// reveal's order.
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
					yield return new WaitForSeconds(this.ctrlMissionItem.EventCollectSpecialRewardProductionTime);
					cnt++;
					bonusCnt++;
				}
				i++;
			}
			action();
			yield break;
		}

		public void StopEventCollectSpecialRewardProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Skip path for the event-collect reveal. It gives the same slots their final count and
		/// icon, sets TapSkipFlag, then calls action.
		/// </summary>
		public void EndEventCollectSpecialRewardProduction(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					cnt++;
					bonusCnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the weapon set iterator in the shared field and waits for it.
		/// </summary>
		public IEnumerator StartSetWeaponSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.SetWeaponSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Weapon counterpart of the event-collect set pass. Its filter admits WeaponSpecialReward
		/// but not EventCollectSpecialReward, it stops after WeaponSpecialRewardList.Count admitted
		/// slots, and it pauses SetWeaponSpecialRewardProductionTime after each.
		/// </summary>
		private IEnumerator SetWeaponSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].SetActive(true);
					cnt++;
					yield return new WaitForSeconds(this.ctrlMissionItem.SetWeaponSpecialRewardProductionTime);
				}
				i++;
			}
			action();
			yield break;
		}

		public void StopSetWeaponSpecialRewardProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Activates the weapon slots chosen by the weapon set pass in one call, then calls action.
		/// </summary>
		public void EndSetWeaponRewardProduction(Action action)
		{
			int cnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].SetActive(true);
					cnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Activates event-collect and weapon slots together in one call. The filter excludes only
		/// Drop, GuildReward and None, so any other type is admitted. Activation stops once the
		/// count reaches the event list size plus the weapon list size.
		/// </summary>
		public void EndSetCommonRewardProduction(Action action)
		{
			int cnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].SetActive(true);
					cnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the weapon reveal iterator in the shared field and waits for it.
		/// </summary>
		public IEnumerator StartWeaponSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.WeaponSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Weapon reveal. It follows the same steps as the event-collect reveal but uses the weapon
		/// filter, stops at WeaponSpecialRewardList.Count, and pauses
		/// WeaponSpecialRewardProductionTime after each slot.
		/// </summary>
		private IEnumerator WeaponSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					yield return new WaitForSeconds(0.3f);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
					yield return new WaitForSeconds(this.ctrlMissionItem.WeaponSpecialRewardProductionTime);
					cnt++;
					bonusCnt++;
				}
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Wrapper that stores the combined event-and-weapon reveal iterator in the shared field
		/// and waits for it.
		/// </summary>
		public IEnumerator StartCommonSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.CommonSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Reveals event-collect and weapon slots in a single scan, using the broad filter and the
		/// event-plus-weapon stop count of EndSetCommonRewardProduction. Each admitted slot goes
		/// through the same 0.3 s, count, icon, sound and pause sequence.
		/// </summary>
		private IEnumerator CommonSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					yield return new WaitForSeconds(0.3f);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
					// Every admitted slot pauses for the weapon timing, whatever its bonus type.
					yield return new WaitForSeconds(this.ctrlMissionItem.WeaponSpecialRewardProductionTime);
					cnt++;
					bonusCnt++;
				}
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Identical to the other Stop methods, despite its name.
		/// </summary>
		public void StopWeaponSpecialRewardProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Skip path for the weapon reveal. It gives weapon slots their final state and sets
		/// TapSkipFlag without waits or sound, then calls action.
		/// </summary>
		public void EndWeaponSpecialRewardProduction(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.SkinSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					cnt++;
					bonusCnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the skin set iterator in the shared field and waits for it.
		/// </summary>
		public IEnumerator StartSetSkinSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.SetSkinSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Skin counterpart of the set passes. It admits SkinSpecialReward but not event-collect or
		/// weapon types, and stops after SkinSpecialRewardList.Count admitted slots.
		/// </summary>
		private IEnumerator SetSkinSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].SetActive(true);
					cnt++;
					// The pause reuses SetWeaponSpecialRewardProductionTime, so changing that
					// field changes both the weapon and skin set passes.
					yield return new WaitForSeconds(this.ctrlMissionItem.SetWeaponSpecialRewardProductionTime);
				}
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Identical to the other Stop methods.
		/// </summary>
		public void StopSetSkinSpecialRewardProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Activates the skin slots chosen by the skin set pass in one call, then calls action.
		/// </summary>
		public void EndSetSkinRewardProduction(Action action)
		{
			int cnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].SetActive(true);
					cnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the skin reveal iterator in the shared field and waits for it.
		/// </summary>
		public IEnumerator StartSkinSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.SkinSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Skin reveal. It follows the same per-slot steps as the weapon reveal, filtered to skin
		/// slots and limited by SkinSpecialRewardList.Count.
		/// </summary>
		private IEnumerator SkinSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					yield return new WaitForSeconds(0.3f);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
					// Like the weapon, combined and all-type reveals, this pass pauses for
					// WeaponSpecialRewardProductionTime.
					yield return new WaitForSeconds(this.ctrlMissionItem.WeaponSpecialRewardProductionTime);
					cnt++;
					bonusCnt++;
				}
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Identical to the other Stop methods.
		/// </summary>
		public void StopSkinSpecialRewardProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Skip path for the skin reveal. It covers the same range and gives each slot the same
		/// final state as SkinSpecialRewardProductionCoroutine, without waits or sound.
		/// </summary>
		public void EndSkinSpecialRewardProduction(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
				{
					break;
				}
				// This filter excludes EventCollectSpecialReward, like the animated skin
				// reveal. Only skin slots count toward the skin stop count here.
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.EventCollectSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.WeaponSpecialReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					cnt++;
					bonusCnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Wrapper that stores the all-special-reward reveal iterator in the shared field and waits
		/// for it.
		/// </summary>
		public IEnumerator StartAllSpecialRewardProduction(Action action)
		{
			this.Coroutine = this.AllSpecialRewardProductionCoroutine(action);
			yield return base.StartCoroutine(this.Coroutine);
			yield break;
		}

		/// <summary>
		/// Reveals event-collect, weapon and skin slots in one scan. The filter admits every type
		/// except Drop, GuildReward and None, and the stop count is the sum of all three list
		/// sizes, so lists of 1, 2 and 1 allow at most 4 admitted slots.
		/// </summary>
		private IEnumerator AllSpecialRewardProductionCoroutine(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			int i = 0;
			while (i < this.ctrlMissionItem.MaxNum)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					yield return new WaitForSeconds(0.3f);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
					// As in the other combined passes, every admitted slot waits the weapon
					// timing.
					yield return new WaitForSeconds(this.ctrlMissionItem.WeaponSpecialRewardProductionTime);
					cnt++;
					bonusCnt++;
				}
				i++;
			}
			action();
			yield break;
		}

		/// <summary>
		/// Identical to the other Stop methods.
		/// </summary>
		public void StopAllSpecialRewardProduction()
		{
			if (this.Coroutine != null)
			{
				base.StopCoroutine(this.Coroutine);
				this.Coroutine = null;
			}
		}

		/// <summary>
		/// Skip path for the all-special-reward reveal. It uses the same filter and summed stop
		/// count, sets TapSkipFlag on each admitted slot, then calls action.
		/// </summary>
		public void EndAllSpecialRewardProduction(Action action)
		{
			int cnt = 0;
			int bonusCnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length || cnt >= Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.Drop && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.GuildReward && this.DropItems[i].GetComponent<DropItemObject>().MyBonusType != BattleResultDataController.BonusType.None)
				{
					this.ItemMat.SetTexture("_MainTex", this.whiteTex);
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
					this.DropItems[i].GetComponent<DropItemObject>().Engram.SetActive(false);
					if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetType == 7)
					{
						if (this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType != 0 && this.DropItems[i].GetComponent<DropItemObject>().MyAssetType != this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetType)
						{
							this.DropItems[i].GetComponent<DropItemObject>().Tear.SetActive(true);
							this.DropItems[i].GetComponent<DropItemObject>().TearText.text = this.DropItems[i].GetComponent<DropItemObject>().MyAddAssetCount.ToString();
						}
						else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
						{
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
							this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
						}
					}
					else if (this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount > 1)
					{
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + this.DropItems[i].GetComponent<DropItemObject>().MyAssetCount.ToString();
						this.DropItems[i].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
					}
					this.DropItems[i].GetComponent<DropItemObject>().DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItems[i].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(), this.DropItems[i].GetComponent<DropItemObject>().MyAssetType, this.DropItems[i].GetComponent<DropItemObject>().MyAssetID, true);
					cnt++;
					bonusCnt++;
				}
			}
			action();
		}

		/// <summary>
		/// Reports whether any of the first MaxNum slots, capped at the array length, has the given
		/// bonus type. It returns true at the first match and false otherwise, including when
		/// MaxNum is 0.
		/// </summary>
		public bool CheckDropType(BattleResultDataController.BonusType type)
		{
			int cnt = 0;
			for (int i = 0; i < this.ctrlMissionItem.MaxNum; i++)
			{
				if (i >= this.DropItems.Length)
				{
					break;
				}
				if (this.DropItems[i].GetComponent<DropItemObject>().MyBonusType == type)
				{
					return true;
				}
				cnt++;
			}
			return false;
		}
	}
}
