/*
 * Adds only empty Start and Update; Awake leaves its type as None.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 魅了
	/// </summary>
	public class Charm : BaseStatusAilment
	{
		void Start()
		{
		}

		void Update()
		{
		}
	}
}
