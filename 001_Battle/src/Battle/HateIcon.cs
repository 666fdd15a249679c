/*
 * Places an icon above the actor a boss is targeting, converting world position to canvas
 * coordinates through the main camera and scaling it by 2.5 / orthographic size. After TowBoss
 * sets two boss IDs, losing either boss calls TowBossHateIconNoActive on BattleUIController and
 * clears the target. The icon turns transparent during the ult phase or while the player has
 * GradeUpBlind.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class HateIcon : MonoBehaviour
	{
		private Actor target;
		private GameObject bossObj;
		private Image image;
		private int bossID;
		private int bossID2;
		private bool equal = false;
		private bool towBoss = false;

		private float size = 0;
		private float TagetIconvalue = 0.8f;
		
		private Vector2 pos = Vector2.zero;
		private Vector3 calcVec3 = Vector3.zero;
		private Vector2 calcVec2 = Vector2.zero;

		void Start()
		{
			// The Image is fetched in Start; the null check in Update covers frames before that
			// and objects without an Image.
			image = GetComponent<Image>();
		}
		
		public void Init(int bossID)
		{
			this.bossID = bossID;
		}

		/// <summary>
		/// Switches to two-boss mode; with a single boss set through Init, bossID2 is never
		/// checked.
		/// </summary>
		public void TowBoss(int bossID, int bossID2)
		{
			this.bossID = bossID;
			this.bossID2 = bossID2;
			towBoss = true;
		}
		
		public void SetTarget(Actor target)
		{
			this.target = target;
			
			if (target == null)
			{
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
		}
		
		public bool EqualTarget(Actor target)
		{
			if (target == this.target)
			{
				return true;
			}
			return false;
		}

		public Actor GetTarget()
		{
			return target;
		}

		public void SetActive(bool flag)
		{
			if (target == null) return;
			gameObject.SetActive(flag);
		}
		
		public int GetBossID()
		{
			return bossID;
		}
		
		void Update()
		{
		
			if(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(bossID) == null)
			{
				if(towBoss)
				{
					Singleton<BattleUIController>.Instance.TowBossHateIconNoActive();
				}
				SetTarget(null);
			}
			if(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(bossID2) == null && towBoss)
			{
				Singleton<BattleUIController>.Instance.TowBossHateIconNoActive();
				SetTarget(null);
			}
			
			if (target == null) return;
			if(image != null) image.color = GetImageColor();

			// The icon sits UnitSize × 2 + 0.8 above the target's position; for example, a
			// UnitSize of 1 puts it 2.8 higher.
			calcVec2.Set(target.transform.position.x, target.transform.position.y + target.UnitSize * 2f + TagetIconvalue);
			pos = calcVec2;
			pos = Camera.main.WorldToViewportPoint(pos);
			calcVec2.Set(pos.x * Singleton<BattleUIController>.Instance.GetCanvasSize().x, pos.y * Singleton<BattleUIController>.Instance.GetCanvasSize().y);
			gameObject.transform.localPosition = calcVec2;
			
			size = 2.5f / Camera.main.orthographicSize;
			calcVec3.Set(size, size, size);
			gameObject.transform.localScale = calcVec3;
		}

		/// <summary>
		/// The icon is made transparent rather than deactivated, so its position keeps updating
		/// while hidden.
		/// </summary>
		private Color GetImageColor()
		{
			if(PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                return Color.clear;
            }
            if (PhotonSingleton<BattleManager>.Instance.MyActor != null && PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind))
            {
                return Color.clear;
            }
            return Color.white;
		}
	}
}
