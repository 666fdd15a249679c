/*
 * Carries one drum roll entry's label, tap source, record type and rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordDramRollListObject : MonoBehaviourCustom
{
    public Text Text;
    public LimitingDistanceClick click;
    public OpenRecController.RecordType RecordType;
    public int Rate;
}
