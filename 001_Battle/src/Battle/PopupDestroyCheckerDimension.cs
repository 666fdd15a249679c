using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 演出のすべてのスキップが完了したら、生成したPopupObjectを破棄するためのもの
	/// </summary>
	public class PopupDestroyCheckerDimension : MonoBehaviour
	{
		/// <summary>The ctrl.</summary>
		public BattleResultDimensionMissionItemController ctrl;

		/// <summary>If true is start.</summary>
		public bool isStart = false;

		/// <summary>Update this instance.</summary>
		private void Update()
		{
			// Nothing is checked until the creator sets isStart, so the popup can be built before
			// ctrl is assigned.
			if (!isStart)
			{
				return;
			}

			// ここに来た時点でctrlが消されていたら自分も消す
			if (ctrl == null)
			{
				// Unity's overloaded null check is also true for a destroyed controller, so the
				// popup never outlives it.
				DestroyImmediate(this.gameObject);
				return;
			}

			if (ctrl.isAllSkipProductionEnd)
			{
				DestroyImmediate(this.gameObject);
			}
		}
	}
}
