/*
 * Scene object references that LogoManager reads through the singleton.
 */
using UnityEngine;

public class LogoObjects : SingletonMonoBehaviour<LogoObjects>
{
    public GameObject
    Canvas,
    DorbetorLogo,
    PhLogo,
    AgeAdvice,
    Back;
}
