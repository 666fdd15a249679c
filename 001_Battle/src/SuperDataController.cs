/*
 * Base for MonoBehaviour controllers that each rebuild their own data from a parsed JSON payload
 * through SetData.
 */
using LitJson;
using UnityEngine;
public abstract class SuperDataController : MonoBehaviour
{
    public abstract void SetData(JsonData json);
}
