namespace Battle
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// Ally-specific sync on top of ActorSynchronizer: focused ally/enemy view IDs and, for archers
	/// only, the aim point.
	/// </summary>
	public class AllyActorSynchronizer : ActorSynchronizer
	{
		private int correctFocusingAllyViewID;
		private int correctFocusingEnemyViewID;

		private float correctTargetIconPositionX;
		private float correctTargetIconPositionY;

		protected override void FixedUpdate()
		{
			base.FixedUpdate();

			// Only the owner reads its own UI aim icon; remote copies get it from
			// SyncTargetIconPosition.
			if (photonView.isMine)
			{
				actor.AimingPosition = BattleUIController.Instance.GetTargetIconPos();
			}
		}

		protected override void Synchronize()
		{
			// Runs before base.Synchronize so the wall-enemy snap sees the transform before the
			// base step moves it.
			ThroughWallEnemy();

			base.Synchronize();

			SyncFocusingViewID();

			if (actor.Status.Job == Job.Archer) SyncTargetIconPosition();
		}

		// 벽뒤에 있는 적을 공격하기 시작하면 아래의 일이 발생한다.
		// 1. 타격이 벽 반대편으로 표시됨.
		//    e.g. 벽 위치가 0, 적 위치가 1, 아군 위치가 2. 이 경우 적의 가짜 위치는 2가 되며 적의 타격 피격 이펙트는 원래라면 1이겠지만 0에서 표시됨.
		// 2. 적 액터에 스폰되는 Hit 수치와 타입이 틀림.
		//    e.g. 아래 코드를 보면 다른 공격 액션을 할 때 원래는 Base.Start()에서 correctPlayerPosX(서버에서 갱신되므로 벽뒤의 위치가 들어옴)를 가져와서 적의 transform의 위치를 갱신하기 전에 FixedUpdate시점에 destScalarSpeed 계산식에서 즉시 적의 transform위치를 갱신하는데, 적이 벽뒤에 있는 경우 장애물이 검출되어 그 차이만큼만 이동해서 서버에서 잘못된 판정이 발생하게 된다.
		// 3. 공격받는 적의 위치와 Hit 이펙트 위치가 다름.
		//    e.g. 적이 벽뒤에 있을 때 한쪽에서 공격하면 다른 한쪽에서는 벽 반대편에서 타격되는걸로 보이게 된다.

		private void ThroughWallEnemy()
		{
			// Attacking an enemy behind a wall only starts from Idle, so the snap is limited to
			// Idle; other states may drift slightly.
			if (actor.GetCurrentAnimName() != UnitAnimName.Idle)
			{
				return;
			}

			List<Actor> wallEnemyList = PhotonSingleton<BattleSyncDataManager>.Instance.GetWallEnemies();

			if (wallEnemyList.Count == 0)
			{
				return;
			}

			// 위와 같은 문제가 발생하는 상황인 벽 뒤에 있는 적을 공격하는 행동은 Idle 중일 때만 발동되므로
			// Idle 중이 아닐 때 보정한 위치는 약간 불일치가 발생할 수 있으나 위와같은 문제상황이 발생하지 않고 Idle 중에는
			// correctPlayerPosX로 갱신되므로 큰 문제는 없을 것으로 보인다.
			// 왼쪽 Wall B, 중앙 아군 A, 우측 적 C
			// A에서 B로 움직일 때 정확하지 않은 B옆의 위치로만 갱신해주면 적 C는 이미 멈춰있는 상태이므로 적의 위치가 B의 벽의 오른쪽으로 튕겨나오게 보이게 됨
			for (int i = 0; i < wallEnemyList.Count; i++)
			{
				// Snaps only when a wall enemy lies strictly between the local x and the networked
				// x. Example: local 2, enemy 1, networked 0 gives a snap to 0.
				if (transform.position.x < wallEnemyList[i].transform.position.x && wallEnemyList[i].transform.position.x < correctPlayerPosX
					// 위의 조건문과 반대방향에서 오는 경우
					|| transform.position.x > wallEnemyList[i].transform.position.x && wallEnemyList[i].transform.position.x > correctPlayerPosX)
				{
					Vector3 destPosition = transform.position;
					destPosition.x = correctPlayerPosX;
					transform.position = destPosition;
				}
			}
		}

		private void SyncFocusingViewID()
		{
			actor.FocusingAllyViewID = correctFocusingAllyViewID;
			actor.FocusingEnemyViewID = correctFocusingEnemyViewID;
		}

		private void SyncTargetIconPosition()
        {
			actor.AimingPosition.x = correctTargetIconPositionX;
			actor.AimingPosition.y = correctTargetIconPositionY;
		}

		protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			base.OnPhotonSerializeView(stream, info);

			if (stream.isWriting)
			{
				stream.SendNext(actor.FocusingAllyViewID);
				stream.SendNext(actor.FocusingEnemyViewID);

				// Writer and reader must branch on the same Job check; if the job differed between
				// sides, the float reads would consume misaligned stream values.
				if (actor.Status.Job == Job.Archer)
				{
					stream.SendNext(BattleUIController.Instance.GetTargetIconPos().x);
					stream.SendNext(BattleUIController.Instance.GetTargetIconPos().y);
				}
			}
			else
			{
				// Reads must follow the exact SendNext order above: ally ID, enemy ID, then X and
				// Y.
				correctFocusingAllyViewID = (int)stream.ReceiveNext();
				correctFocusingEnemyViewID = (int)stream.ReceiveNext();

				if (actor.Status.Job == Job.Archer)
				{
					correctTargetIconPositionX = (float)stream.ReceiveNext();
					correctTargetIconPositionY = (float)stream.ReceiveNext();
				}
			}
		}
	}
}
