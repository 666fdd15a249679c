/*
 * Declares a WaitActionBase specialised for Actor that adds no members.
 */
using UnityEngine;

namespace Battle
{
    public class WaitHeteEffect : WaitActionBase<Actor>
    {
    }
}
