/*
 * Plain record of one granted asset: its type id, asset id and count.
 */
using UnityEngine;

public class IncentiveAsset
{
	public int typeId;
	public int id;
	public int count;
}
