/*
 * Holds the prefix strings shown before each unit status value; all start empty, so values appear
 * without labels.
 */
using UnityEngine;

public class UnitTextBase
{
    public string Name;
    public string Level;
    public string Exp;
    public string Limit_over_num;
    public string Hp;
    public string Atk;
    public string Agl;

    public UnitTextBase()
    {
        Name = string.Empty;
        Level = string.Empty;
        Exp = string.Empty;
        Limit_over_num = string.Empty;
        Hp = string.Empty;
        Atk = string.Empty;
        Agl = string.Empty;

    }

}
