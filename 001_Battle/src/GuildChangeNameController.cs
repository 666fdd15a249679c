/*
 * Holds two inspector-assigned object references and defines no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq.Expressions;
using DG.Tweening;
using DG.Tweening.Core;

public class GuildChangeNameController : MonoBehaviourCustom
{
	public GameObject TextObj_1;
	public GameObject TextObj_2;
}
