// Stand-in for the Atom/Playbit reward-ad SDK component: no ad service, so a reward check finds nothing to grant.
using System.Collections;
using UnityEngine;

public class Atom : MonoBehaviour
{
	public IEnumerator GetAtomReward() { yield break; }
	public IEnumerator GetPlaybitReward() { yield break; }
}
