/*
 * Adds only empty Start and Update; Awake leaves its type as None.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 死の宣告
	/// </summary>
	public class Death : BaseStatusAilment
	{
		void Start()
		{
		}
		
		void Update()
		{
		}
	}
}
