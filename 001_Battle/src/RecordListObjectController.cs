using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

//--------------------------------------------------
//録画シーンのログス
//--------------------------------------------------
public class RecordListObjectController :MonoBehaviourCustom
{

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

    }
}
