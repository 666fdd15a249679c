/*
 * Pairs a string id with a DateTime value.
 */
using UnityEngine;
using System;

public class InBattleTime {
	public string id;
	public DateTime time;
}
