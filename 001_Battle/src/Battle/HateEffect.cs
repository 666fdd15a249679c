/*
 * Keeps an Animator-driven marker over the actor a boss is targeting, positioned in canvas space.
 * Init stores the boss ID. Each frame, the target is cleared once that boss is gone, and the
 * marker hides once layer 1's state has played past its end. Otherwise the point above the target
 * is projected through the main camera into canvas coordinates, and the marker is scaled inversely
 * with the orthographic size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class HateEffect : MonoBehaviourCustom
	{
		public Animator Anima;
		
		private Actor target;
		private GameObject bossObj;
		private int bossID;

		private bool equal = false;
		private Vector2 pos = Vector2.zero;
		private Vector3 calcVec3 = Vector3.zero;
		private Vector2 calcVec2 = Vector2.zero;

		private float size = 0;
		
		void Start()
		{
		}
		
		public void Init(int bossID)
		{
			this.bossID = bossID;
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
			// Does nothing without a target, so a cleared marker stays hidden until SetTarget is
			// called.
			if (target == null) return;
			gameObject.SetActive(flag);
		}

		bool GetAnimationEnd()
		{
			// A normalizedTime above 1 on layer 1 means the current state has finished at least
			// one full pass.
			if(Anima.GetCurrentAnimatorStateInfo(1).normalizedTime > 1f) return true;
			return false;
		}
				
		void Update()
		{
			if(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(bossID) == null)
			{
				SetTarget(null);
			}
		
			if(GetAnimationEnd())
			{
				SetActive(false);
			}
			
			if (target == null) return;

			calcVec2.Set(target.transform.position.x, target.transform.position.y + target.UnitSize);
			pos = calcVec2;
			pos = Camera.main.WorldToViewportPoint(pos);
			calcVec2.Set(pos.x * Singleton<BattleUIController>.Instance.GetCanvasSize().x, pos.y * Singleton<BattleUIController>.Instance.GetCanvasSize().y);
			gameObject.transform.localPosition = calcVec2;
			
			// For example, an orthographic size of 5 gives a scale of 0.5.
			size = 2.5f / Camera.main.orthographicSize;
			calcVec3.Set(size, size, size);
			gameObject.transform.localScale = calcVec3;
		}
	}
}
