/*
 * Spawns drop-effect prefabs by kind and wires each one's ParticleEmitController to fly toward the
 * actor and the UI target. On arrival it plays a pickup sound and updates GachaItemUIController.
 * Each spawned controller is kept in emitController so EndParticle can fast-forward all of them at
 * once. After that call, endEmit makes DropBoxInstance ignore every further request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GachaItem
{
	public class GachaItemDropObjController : MonoBehaviour
	{
		/// <summary>
		/// Prefabs indexed by drop kind: element 0 is the treasure drop and elements 1 to 3 the
		/// small, medium and large engram drops, so the list needs at least four entries for every
		/// kind to spawn.
		/// </summary>
		public List<GameObject> DropBoxObjPre = new List<GameObject>();

		public Material TreasureMaterial;

		public Canvas canvas;

		private Renderer particle;

		private List<GameObject> objList = new List<GameObject>();

		private List<ParticleEmitController> emitController = new List<ParticleEmitController>();

		/// <summary>
		/// Set after the first treasure drop so the event icon texture is assigned to
		/// TreasureMaterial only once per controller.
		/// </summary>
		private bool init;

		private bool endEmit;

		private void Awake()
		{
			init = false;
			endEmit = false;
		}

		private void OnDestroy()
		{
			TreasureMaterial = null;
			DropBoxObjPre.Clear();
			objList.Clear();
			emitController.Clear();
		}

		/// <summary>
		/// Kinds outside 0 to 3 fall through the switch and spawn nothing; once EndParticle has
		/// run, every call returns without spawning.
		/// </summary>
		public void DropBoxInstance(int kind, int num, Vector3 position)
		{
			if (!endEmit)
			{
				switch (kind)
				{
				case 0:
				{
					if (!init)
					{
						// The material is shared by the treasure prefab, so setting its texture
						// here also applies to every treasure drop spawned later.
						TreasureMaterial.mainTexture = Singleton<GachaItemManager>.Instance.Model.EventIconTex;
						init = true;
					}

					GameObject drop = Instantiate(DropBoxObjPre[0]);
					SetTrwasureGetEvent(num, position, drop);
					break;
				}
				case 1:
				{
					GameObject drop = Instantiate(DropBoxObjPre[1]);
					SetEngramGetEvent(num, position, drop, DropType.ENGRAM_S);
					break;
				}
				case 2:
				{
					GameObject drop = Instantiate(DropBoxObjPre[2]);
					SetEngramGetEvent(num, position, drop, DropType.ENGRAM_M);
					break;
				}
				case 3:
				{
					GameObject drop = Instantiate(DropBoxObjPre[3]);
					SetEngramGetEvent(num, position, drop, DropType.ENGRAM_L);
					break;
				}
				}
			}
		}

		private void SetTrwasureGetEvent(int emitNum, Vector3 position, GameObject drop, int controllerNum = 0)
		{
			Singleton<GachaItemUIController>.Instance.GetItemValue();
			ParticleEmitController emit = drop.GetComponent<ParticleEmitController>();
			emitController.Add(emit);
			// Targets are registered in order: first the actor, then three entries for the UI
			// target. Only the first UI entry carries the arrival callback that plays the sound
			// and calls SetItemValue.
			emit.SetTargetData(Singleton<GachaItemManager>.Instance.GetActorObj(), 1f, true, null, null);
			emit.SetTargetData(Singleton<GachaItemUIController>.Instance.GetTargetObj(), 0.2f, false, delegate
			{
				// A fast-forwarded emitter skips the sound but still runs SetItemValue.
				if (!emit.FastforwardFlag)
				{
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGet);
				}
				Singleton<GachaItemUIController>.Instance.SetItemValue();
			}, canvas.worldCamera);
			emit.SetTargetData(Singleton<GachaItemUIController>.Instance.GetTargetObj(), 1f, false, null, canvas.worldCamera);
			emit.SetTargetData(Singleton<GachaItemUIController>.Instance.GetTargetObj(), 1f, false, null, canvas.worldCamera);
			// The default controllerNum of 0 starts a fresh emission of emitNum particles at
			// position; any other value goes to ParticleEmit with a zero position instead.
			if (controllerNum == 0)
			{
				emit.firstEmit(emitNum, position);
			}
			else
			{
				emit.ParticleEmit(controllerNum, Vector3.zero);
			}
		}

		private void SetEngramGetEvent(int emitNum, Vector3 position, GameObject drop, DropType type, int controllerNum = 0)
		{
			GameObject player = Singleton<GachaItemManager>.Instance.GetActorObj();
			ParticleEmitController emit = drop.GetComponent<ParticleEmitController>();
			emitController.Add(emit);
			emit.SetTargetData(player, 1f, true, null, null);
			// Only this second actor target has a callback. ENGRAM_L uses the rune pickup sound
			// while S and M share the plain one, and GetItemBox runs whether or not the emitter
			// was fast-forwarded.
			emit.SetTargetData(player, 1f, true, delegate
			{
				switch (type)
				{
				case DropType.ENGRAM_S:
					if (!emit.FastforwardFlag)
					{
						Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGet);
					}
					break;
				case DropType.ENGRAM_M:
					if (!emit.FastforwardFlag)
					{
						Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGet);
					}
					break;
				case DropType.ENGRAM_L:
					if (!emit.FastforwardFlag)
					{
						Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGetRune);
					}
					break;
				}
				Singleton<GachaItemUIController>.Instance.GetItemBox();
			}, null);
			emit.firstEmit(emitNum, position);
		}

		public void EndParticle()
		{
			endEmit = true;
			// Entries may be destroyed objects, which Unity's overloaded null check catches, so
			// those are skipped.
			foreach (ParticleEmitController emitcont in emitController)
			{
				if (emitcont != null)
				{
					emitcont.Fastforward();
				}
			}
		}

		private enum DropType
		{
			TRWASURE_DROP,
			ENGRAM_S,
			ENGRAM_M,
			ENGRAM_L
		}
	}
}
