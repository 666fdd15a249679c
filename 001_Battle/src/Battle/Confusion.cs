/*
 * Adds only empty Start and Update; Awake leaves its type as None.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 混乱
	/// </summary>
	public class Confusion : BaseStatusAilment
	{
		void Start()
		{
		}
		
		void Update()
		{
		}
	}
}
