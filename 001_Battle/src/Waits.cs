/*
 * Shares one WaitForFixedUpdate instance for coroutines to yield on.
 */
using UnityEngine;

public static class Waits
{
	public static YieldInstruction Wait = new WaitForFixedUpdate();
}
