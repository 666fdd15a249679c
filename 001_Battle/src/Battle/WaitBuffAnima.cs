/*
 * Declares a WaitActionBase specialised for Actor that adds no members.
 */
using UnityEngine;
using Battle;

namespace Battle
{
    public class WaitBuffAnima : WaitActionBase<Actor>
    {
    }
}
