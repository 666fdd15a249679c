/*
 * Gives spawned effect objects a component whose event methods accept calls and do nothing.
 */
using UnityEngine;

namespace Adventure
{
	public class DummySkillCollider : MonoBehaviour
	{

		public DummySkillCollider()
		{

		}

		public void EnemyHugeAttack()
		{

		}

		public void EnemyHugeAttackEnd()
		{

		}

		public void ShakeCamera(string args)
		{
		}

	}
}
