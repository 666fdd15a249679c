/*
 * Holds the party change screen's Inspector prefabs and the live instances that
 * UnitChangeV2Instance creates, stores and destroys.
 */
using UnityEngine;

public class UnitChangeV2Object : Singleton<UnitChangeV2Object>
{
	public GameObject PartyScrollPanel;
	public GameObject CurrentPartyObject;
	public GameObject NextPartyObject;

	public GameObject UnitScreenCollider;
	public GameObject UnitModelRoot;

	public GameObject UnitPlayerChangeBase;
	public GameObject UnitPlayerChange;

	public GameObject UnitCircle;

	public Animator UnitFocusAnim;

	public GameObject UnitFormationChangeBase;
	public GameObject UnitFormationChange;

	public GameObject PartyV2Pre;
	public GameObject PartyV3Pre;
	public GameObject UnitScreenColliderPre;
	public GameObject UnitModelRootV2Pre;
	public GameObject UnitModelV2Pre;
	public GameObject UnitShadowPre;
	public GameObject UnitCirclePre;
	public GameObject UnitPlayerChangePre;
	public GameObject UnitFormationChangePre;

	/// <summary>
	/// Of the live instances, only the screen collider is destroyed with this singleton, before the
	/// base cleanup runs.
	/// </summary>
	protected override void OnDestroy()
	{
		if(UnitScreenCollider != null)
		{
			MonoBehaviourCustom.Destroy(UnitScreenCollider);
			UnitScreenCollider = null;
		}

		base.OnDestroy();
	}
}
