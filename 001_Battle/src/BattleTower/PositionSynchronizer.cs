/*
 * Copies the local position of a target object onto this one every frame, on the X axis, the Y
 * axis or both, as chosen by Set; when only one axis follows, the other axis and Z are kept.
 */
using UnityEngine;

namespace BattleTower
{
  public class PositionSynchronizer : MonoBehaviour
  {
    GameObject SynchroObj;
    bool IsPosX;
    bool IsPosY;

    public void Set(GameObject obj, bool isPosX, bool isPosY)
    {
      SynchroObj = obj;
      IsPosX = isPosX;
      IsPosY = isPosY;
    }

    void Update()
    {
      // Nothing happens until Set has given a target, or after that target has been destroyed.
      if(SynchroObj == null)
      {
        return;
      }

      // With both flags false no branch matches, and the position is left alone.
      if(IsPosX && IsPosY)
      {
        this.gameObject.transform.localPosition = SynchroObj.transform.localPosition;
      }

      else if(IsPosX == false && IsPosY)
      {
        this.gameObject.transform.localPosition = 
          new Vector3(this.gameObject.transform.localPosition.x, SynchroObj.transform.localPosition.y, this.gameObject.transform.localPosition.z);
      }

      else if(IsPosX && IsPosY == false)
      {
        this.gameObject.transform.localPosition =
          new Vector3(SynchroObj.transform.localPosition.x, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
      }
    }
  }
}
