/*
 * Rotates the object clockwise by 45 degrees every MoveTime + 1 frames, counting frames rather
 * than seconds; a MoveTime of 0 stops it.
 */
using UnityEngine;

public class LoadingIcon : MonoBehaviour {


    public int MoveTime;
    int timeCount;

	// Update is called once per frame
	void Update () {

        if (MoveTime == 0)
            return;
        timeCount++;
        if (MoveTime < timeCount)
        {
            timeCount = 0;
            Quaternion r = Quaternion.Euler(0, 0, (float)(-45));
            transform.localRotation = transform.localRotation * r;
        }
    }
}
