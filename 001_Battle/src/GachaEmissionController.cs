/*
 * Sets the serialized Text label to the given string.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaEmissionController : MonoBehaviour
{
		[SerializeField]
		private Text text;

		public void Init( string str )
		{
				text.text = str;
		}
}
