/*
 * Declares a quest gimmick data model that adds no members to its base class.
 */
using UnityEngine;

public class MultiQuestGimmickDataModel : BaseQuestGimmickDataModel
{
}
