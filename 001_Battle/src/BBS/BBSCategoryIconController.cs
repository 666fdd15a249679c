/*
 * Maps a 1-based category number to its sprite; a value of 0 or below falls back to the first
 * icon.
 */
using UnityEngine;

namespace BBS
{
	public class BBSCategoryIconController : MonoBehaviour
	{
		[SerializeField]
		private Sprite[] CategoryIcons;

		public Sprite SetCategoryIcon (int category_id)
		{
			if (category_id <= 0) { category_id = 1;} // invalid element => normal category
			return CategoryIcons [category_id - 1];
		}
		
	}
}
