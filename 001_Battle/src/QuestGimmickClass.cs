/*
 * Plain data pair of a quest gimmick id and its level.
 */
using UnityEngine;
using UnityEngine.UI;
public class QuestGimmickClass
{
	public int id =0;

	public int level =0;
}
