/*
 * Collects GameObjects below a given object by walking its Transform hierarchy recursively,
 * depth-first, appending everything into one list passed by ref.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle{
	//This script is used for Debug Getting all gameObject's children
	public static class GetAllChildren  {
		public static List<GameObject> GetAll(this  GameObject obj){

			List<GameObject> allChildren = new List<GameObject> ();
			GetChildren(obj,ref allChildren);

			return allChildren;
		}

		public static void GetChildren(GameObject obj,ref List<GameObject> allChildren){

			Transform transform = obj.GetComponentInChildren<Transform> ();
			//Check
			if (transform.childCount == 0) {
				return;
			}

				//Get all childrens
			foreach (Transform child in transform) {

				// Each parent is added before its subtree, so the list is in pre-order: A with
				// children B (which has child C) and D yields B, C, D.
				allChildren.Add (child.gameObject);
				GetChildren(child.gameObject,ref allChildren);
			}

		}


		//Only grandson
		public static List<GameObject> GetOnlyGrandson(this  GameObject obj){

			List<GameObject> onlyGrandson = new List<GameObject> ();
			GetGrandson(obj,ref onlyGrandson);

			return onlyGrandson;
		}


		public static void GetGrandson(GameObject obj,ref List<GameObject> onlyGrandson){

			Transform transform = obj.GetComponentInChildren<Transform> ();
			//Check
			if (transform.childCount == 0) {
				// A childless object adds itself to the list.
				onlyGrandson.Add (obj);
				return;
			}

			//Get all childrens
			foreach (Transform child in transform) {

				// Each child adds its own descendants but not itself, so obj's direct children are
				// not in the list.
				GetChildren(child.gameObject,ref onlyGrandson);
			}

		}


	}

}
