/*
 * Spawns the battle's visual feedback and controls how long it lives. This covers world-space hit,
 * movement, break and death effects, floating damage numbers, and full-screen banners and cut-ins
 * under the UI layers. Each Play method instantiates or pools a prefab from an inspector field,
 * then positions or parents it and starts its Animation, Animator or ParticleSystem. It then
 * removes the object by a fixed Destroy delay, by returning it to ObjectPool after the clip
 * length, or by a DestroyEffect coroutine. Some UI objects (the wave, warning, skill-name and
 * loading objects) persist and are toggled or tracked rather than spawned per call. Methods that
 * return the spawned object without scheduling removal leave its lifetime to the caller. World
 * effects are placed at a fixed depth of z = -100.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine.UI;

namespace Battle
{
	/// <summary>
	/// Photon-backed singleton, reached as PhotonSingleton&lt;NotificationManager&gt;.Instance; the
	/// prefab and layer fields below are expected to be assigned in the inspector.
	/// </summary>
	public class NotificationManager : PhotonSingleton<NotificationManager>
	{
		public Transform UIRoot;                        // UI全体の親エンプティ。
		public Transform DamageLabelsParent;            // ダメージ表示の親オブジェクト。
        /// <summary>
        /// Parent for full-screen banners (clear, game over, wave start and clear, boss wave),
        /// which are centred on it with anchoredPosition zero.
        /// </summary>
        public Transform UIEffectLayer;

        public GameObject hissatsuEffect;
        public GameObject jobSkillEffect;
        public GameObject chargeInEffect;
        public GameObject chargeOutEffect;

		public GameObject hitEffectPrefab;
        public GameObject healHitEffectPrefab;
        /// <summary>
        /// Flat table indexed by atk_type * 6 + element, so atk_type 0–2 and element 0–5 need 18
        /// entries; for example atk_type 1 with element 2 selects index 8.
        /// </summary>
        public GameObject[] breakHitEffectPrefab;
        public GameObject dashEffectPrefab;
        public GameObject backstepEffectPrefab;
        public GameObject downEffectPrefab;
        public GameObject partsBreakEffect;
        public GameObject breakEffectPrefab;
		/// <summary>
		/// Must carry both a Text and a DamageLabelScroll component, since ViewDamageLabel reads
		/// both.
		/// </summary>
		public GameObject damageLabelPrefab;
        public GameObject playerDieEffectPrefab;
        public GameObject comDieEffectPrefab;

        public GameObject StageClearEffect;
        public GameObject GameOverEffect;

        public GameObject LoadingPrefab;

        public GameObject SkillName;


        /// <summary>
        /// Tracks the overlay made by CreateLoadPrefab so DeleteLoadPrefab can destroy it; only the
        /// most recent one is held.
        /// </summary>
        private GameObject loading;

        public GameObject UltName;



        /// <summary>
        /// Scene object reused rather than instantiated: PlayWaveEffect shows it with Animator
        /// integer wave = 1, and WaitWaveEffect sets wave = 2 and hides it.
        /// </summary>
        public GameObject WaveEffect;
        public GameObject BossWaveEffect;
        public GameObject WarningEffect;
        public GameObject BossEntryEffect;
        public GameObject WaveStartEffect;
        public GameObject WaveClearEffect;
        public GameObject AssistInEffect;
        public GameObject AssistOutEffect;

        public GameObject UltCutInPrefab;
        public GameObject UltStartPrefab;
        public GameObject UltSlashPrefab;

        public GameObject UltPositionPrefab;
        public GameObject Background;
        //状態異常
        public GameObject[] StatusAilmenetEffect;
        /// <summary>
        /// Parallel to StatusAilmenetEffect and indexed the same way; these short entry effects are
        /// destroyed two seconds after spawning, while the lasting ones are returned to the caller.
        /// </summary>
        public GameObject[] StatusAilmenetInEffect;

        public GameObject TargetIconPrefab; //ターゲットUI

        //UI
        public GameObject BossEnemyHpSlider;
        public GameObject MidBossEnemyHpSlider;
        public GameObject LesserEnemyHpSlider;
        public GameObject PlayerHpSlider;



        /// <summary>
        /// Instantiates a fresh object rather than pooling, and mirrors it with a 180° Y rotation
        /// when isLeft is true. The prefab needs a child named master with an Animation, and the
        /// object is destroyed after two seconds whatever the clip length.
        /// </summary>
        public void PlayHitEffect(bool isLeft, Vector2 position)
		{
			Vector3 pos = new Vector3(position.x, position.y, -100);
			GameObject obj = Instantiate(hitEffectPrefab, pos, Quaternion.identity) as GameObject;

            float rotY = isLeft ? 180 : 0;
            obj.transform.localEulerAngles = new Vector3(0, rotY, 0);

			Animation anim = obj.transform.FindChild("master").GetComponent<Animation>();
            
			// Sound is optional here, and init also marks the component as a hit effect, so its
			// sound coroutine leaves destroying the object to the Destroy call below.
			if (obj.GetComponent<PlayEffectSe>() != null)
			{
				obj.GetComponent<PlayEffectSe>().init();
			}

			anim.Play();

			Destroy(obj, 2f);
		}

        /// <summary>
        /// Goes through ObjectPool.PlayHitEffect instead of Instantiate, and, unlike PlayHitEffect,
        /// sets no rotation and schedules no destroy in this method.
        /// </summary>
        public void PlayHealHitEffect(Vector2 position)
        {
            Vector3 pos = new Vector3(position.x, position.y, -100);
            GameObject obj = Singleton<ObjectPool>.Instance.PlayHitEffect(healHitEffectPrefab, pos);

            Animation anim = obj.transform.FindChild("master").GetComponent<Animation>();

            if (obj.GetComponent<PlayEffectSe>() != null)
            {
                obj.GetComponent<PlayEffectSe>().init();
            }

            anim.Play();
        }

        /// <summary>
        /// Chooses one of the 18 pooled break-hit variants by attack type and element, gives it a
        /// random Z rotation and scales it by isWeek; an atk_type above 2 or an element above 5
        /// returns with nothing spawned.
        /// </summary>
        public void PlayBreakHitEffect(int isWeek, int atk_type, int element, Vector2 position)
        {
            if (atk_type > 2 ||
                element > 5)
            {
                return;
            }

            Vector3 pos = new Vector3(position.x, position.y, -100);
            GameObject obj = Singleton<ObjectPool>.Instance.PlayHitEffect(breakHitEffectPrefab[atk_type * 6 + element], pos);

            float rotZ = Random.Range(0.0f, 180.0f);
            obj.transform.localEulerAngles = new Vector3(0, 0, rotZ);

            // isWeek works as a multiplier: 0 gives scale 1, 1 gives 1.5, 2 gives 2.
            float scale = 1 + 0.5f * isWeek;
            obj.transform.localScale = new Vector3(scale, scale, scale);

            Animation anim = obj.transform.FindChild("master").GetComponent<Animation>();
            // Unlike the other hit effects, a missing PlayEffectSe is added, so init always runs
            // here, marking the object as a hit effect and starting its sound.
            if (obj.GetComponent<PlayEffectSe>() == null)
            {
                obj.AddComponent<PlayEffectSe>();
            }
            obj.GetComponent<PlayEffectSe>().init();

            anim.Play();
        }

        //必殺技エフェクトを再生する
        public void PlayHissatsuEffect(Transform actorTrans)
        {
            // Parented to the actor at zero local offset so the effect moves with the actor; it is
            // destroyed after two seconds.
            GameObject obj = Instantiate(hissatsuEffect);
            obj.transform.parent = actorTrans;
            obj.transform.localPosition = Vector3.zero;

            Destroy(obj, 2f);
        }

        //JobSkillエフェクトを再生する
        public void PlayJobSkillEffect(Transform actorTrans)
        {
            // Same parenting and two-second lifetime as the special-move effect above.
            GameObject obj = Instantiate(jobSkillEffect);
            obj.transform.parent = actorTrans;
            obj.transform.localPosition = Vector3.zero;

            Destroy(obj, 2f);
        }

        /// <summary>
        /// Returns the charge effect so the caller can remove it when charging ends, because
        /// nothing here destroys it. Playback speed is 30 / maxHold: maxHold 30 plays at normal
        /// speed and 60 at half speed, while a maxHold of 0 gives an infinite float speed.
        /// </summary>
        public GameObject PlayChargeInEffect(Transform trans, int maxHold)
        {
            Vector3 pos = new Vector3(trans.position.x, trans.position.y, -100);

            GameObject obj = Instantiate(chargeInEffect);
            // World position is assigned after parenting, so the effect keeps the parent's x and y
            // but sits at z = -100 regardless of the parent's depth.
            obj.transform.parent = trans;
            obj.transform.position = pos;

            Animation anim = obj.GetComponent<Animation>();
            float speed = 30f / maxHold;
            anim[anim.clip.name].speed = speed;
            anim.Play();

            return obj;
        }

        /// <summary>
        /// Unlike the charge-in effect, this one removes itself once DestroyEffect sees its root
        /// Animation clip stop.
        /// </summary>
        public void PlayChargeOutEffect(Transform trans)
        {
            Vector3 pos = new Vector3(trans.position.x, trans.position.y, -100);

            GameObject obj = Instantiate(chargeOutEffect);
            obj.transform.parent = trans;
            obj.transform.position = pos;


            Animation anim = obj.GetComponent<Animation>();
            anim.Play();

            StartCoroutine(DestroyEffect(obj));
        }

        /// <summary>
        /// Pooled ground effect: y is pinned to -0.1 instead of taken from position, and the object
        /// goes back to the pool after one length of the clip on its child named 01.
        /// </summary>
        public void PlayDashEffect(bool isLeft, Vector2 position)
        {
            Vector3 pos = new Vector3(position.x, -0.1f, -100);

            float rotY = isLeft ? 180 : 0;
            Vector3 angle = new Vector3(0, rotY, 0);

            GameObject obj = Singleton<ObjectPool>.Instance.Instantiate(dashEffectPrefab, pos);
            obj.transform.localEulerAngles = angle;

            Animation anim = obj.transform.FindChild("01").GetComponent<Animation>();
            anim.Play();

            Singleton<ObjectPool>.Instance.Destroy(obj, anim.clip.length);
        }

        /// <summary>
        /// Same recipe as the dash effect, using the backstep prefab.
        /// </summary>
        public void PlayBackStepEffect(bool isLeft, Vector2 position)
        {
            Vector3 pos = new Vector3(position.x, -0.1f, -100);
            
            float rotY = isLeft ? 180 : 0;
            Vector3 angle = new Vector3(0, rotY, 0);

            GameObject obj = Singleton<ObjectPool>.Instance.Instantiate(backstepEffectPrefab, pos);
            obj.transform.localEulerAngles = angle;

            Animation anim = obj.transform.FindChild("01").GetComponent<Animation>();
            anim.Play();

            Singleton<ObjectPool>.Instance.Destroy(obj, anim.clip.length);
        }
        /// <summary>
        /// Pooled ground effect at y = -0.1 with no rotation set, returned to the pool after the
        /// clip length of its child 01.
        /// </summary>
        public void PlayDownEffect(bool isLeft, Vector2 position)
        {
            Vector3 pos = new Vector3(position.x, -0.1f, -100);
            
            GameObject obj = Singleton<ObjectPool>.Instance.Instantiate(downEffectPrefab, pos);

            Animation anim = obj.transform.FindChild("01").GetComponent<Animation>();
            anim.Play();

            Singleton<ObjectPool>.Instance.Destroy(obj, anim.clip.length);
        }

		//パーツ破壊エフェクトを再生する。
        public void PlayPartsBreakEffect(Vector2 position)
        {
            // Removed only once its root Animation clip stops playing, through DestroyEffect.
            Vector3 pos = new Vector3(position.x, position.y, -100);
            GameObject obj = Instantiate(partsBreakEffect) as GameObject;
            obj.transform.position = pos;

            StartCoroutine(DestroyEffect(obj));
        }

        public void PlayBreakEffect(Vector2 position, Quaternion rotation)
        {
            // position arrives as a Vector2, so z is 0 here rather than the -100 used by the other
            // world effects; the pool releases the object after the duration of its master
            // ParticleSystem.
            GameObject obj = Singleton<ObjectPool>.Instance.Instantiate(breakEffectPrefab, position, rotation);
            ParticleSystem eff = obj.transform.FindChild("master").GetComponent<ParticleSystem>();
            eff.Play();
            Singleton<ObjectPool>.Instance.Destroy(obj, eff.duration);
        }

		//ダメージを数を表示する。
		public void ViewDamageLabel(int damage, Vector2 position, bool isMe, bool isHeal = false)
		{
			// Converts the world position to UI space with BattleTools.Coorinate3dTo2D and adds a
			// random offset from GetScatterPosition so repeated hits at one spot do not stack
			// exactly. The untouched world position is then handed to DamageLabelScroll.
			GameObject obj = Instantiate(damageLabelPrefab) as GameObject;
            obj.transform.position = BattleTools.Coorinate3dTo2D(position);
            obj.transform.position += GetScatterPosition();

            // SetParent keeps the world position by default but adjusts scale to preserve it, so
            // the scale is reset to one afterwards.
            obj.transform.SetParent(DamageLabelsParent);
            obj.transform.localScale = Vector3.one;

			Text text = obj.GetComponent<Text>();
			text.text = damage.ToString();
			DamageLabelScroll dls = obj.GetComponent<DamageLabelScroll>();
			dls.mWorldPos = position;

			// Colour priority: a label on the local player is red even when isHeal is true, heals
			// on others are green, and everything else keeps the prefab colour.
			if (isMe)
			{
				text.color = Color.red;
			}
            else if (isHeal)
            {
                text.color = Color.green;
            }

			Destroy(obj, 2f);
		}

        /// <summary>
        /// x and y each fall in [0, 30], so labels only ever shift right and up from the hit point.
        /// </summary>
        private Vector3 GetScatterPosition()
        {
            return new Vector3(Random.value * 30, Random.value * 30, 0.0f);
        }

        /// <summary>
        /// Full-screen banners share one recipe: parent to UIEffectLayer, reset scale, centre with
        /// anchoredPosition zero, then destroy after a flat three seconds through the Animator
        /// overload of DestroyEffect.
        /// </summary>
        public void PlayClearEffect()
        {
            GameObject obj = Instantiate(StageClearEffect) as GameObject;

            Transform trans = UIEffectLayer;
            obj.transform.SetParent(trans);
            obj.transform.localScale = Vector3.one;

            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;

            StartCoroutine(DestroyEffect(obj.GetComponent<Animator>(), obj));
        }

        public void PlayGameoverEffect()
        {
            GameObject obj = Instantiate(GameOverEffect) as GameObject;

            Transform trans = UIEffectLayer;
            obj.transform.SetParent(trans);
            obj.transform.localScale = Vector3.one;

            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;


            RectTransform recttrans = 
               obj.GetComponent<RectTransform>();
            
            // Unlike the other banners, the game-over one is also sized to Screen.width ×
            // Screen.height.
            recttrans.sizeDelta = new Vector2( Screen.width, Screen.height );
            StartCoroutine(DestroyEffect(obj.GetComponent<Animator>(), obj));
        }

        /// <summary>
        /// Shows the persistent wave banner in state 1 and returns it; passing the result to
        /// WaitWaveEffect moves it to state 2 and later hides it.
        /// </summary>
        public GameObject PlayWaveEffect()
        {
            WaveEffect.SetActive(true);
            WaveEffect.GetComponent<Animator>().SetInteger("wave", 1);

            return WaveEffect;
        }

        public void PlayWaveStartEffect(int now, int end)
        {
            GameObject obj = Instantiate(WaveStartEffect) as GameObject;

            // Fills the Number_b and Number_f groups alike; for example, now 2 and end 5 put 2 in
            // both LeftNumber texts and 5 in both RightNumber texts.
            obj.transform.FindChild("AnimeRoot/Number_b/LeftNumber").GetComponent<Text>().text = now.ToString();
            obj.transform.FindChild("AnimeRoot/Number_b/RightNumber").GetComponent<Text>().text = end.ToString();
            obj.transform.FindChild("AnimeRoot/Number_f/LeftNumber").GetComponent<Text>().text = now.ToString();
            obj.transform.FindChild("AnimeRoot/Number_f/RightNumber").GetComponent<Text>().text = end.ToString();

            Transform trans = UIEffectLayer;

            obj.transform.SetParent(trans);
            obj.transform.localScale = Vector3.one;

            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;

            StartCoroutine(DestroyEffect(obj.GetComponent<Animator>(), obj));
        }

        public void PlayBossWaveStartEffect()
        {
            GameObject obj = Instantiate(BossWaveEffect) as GameObject;

            Transform trans = UIEffectLayer;
            obj.transform.SetParent(trans);
            obj.transform.localScale = Vector3.one;

            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;

            StartCoroutine(DestroyEffect(obj.GetComponent<Animator>(), obj));
        }

        public void PlayWaveClearEffect()
        {
            GameObject obj = Instantiate(WaveClearEffect) as GameObject;

            Transform trans = UIEffectLayer;
            obj.transform.SetParent(trans);
            obj.transform.localScale = Vector3.one;

            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;

            StartCoroutine(DestroyEffect(obj.GetComponent<Animator>(), obj));
        }

        public GameObject PlayUltCutInEffect()
        {
            GameObject obj = Instantiate(UltCutInPrefab) as GameObject;
            
            // Parented to DamageLabelsParent rather than UIEffectLayer, and destroyed by
            // DestroyEffect once its Animation clip stops, while the reference is also returned to
            // the caller.
            obj.transform.SetParent(DamageLabelsParent);

            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;
            // Scale is reset after SetParent, which would otherwise scale the object to keep its
            // world size.
            rect.localScale = Vector3.one;

            StartCoroutine(DestroyEffect(obj));

            return obj;
        }

        public void PlayUltStartCutIn()
        {
            // Ultimate mode is driven by the UltMode bool on UIRoot's Animator; PlayUltEndCutIn
            // sets it back to false.
            Animator animator = UIRoot.GetComponent<Animator>();
            animator.SetBool("UltMode", true);
        }

        public void PlayUltStartEff(Vector3 position)
        {
            GameObject obj = Instantiate(UltStartPrefab) as GameObject;
            obj.transform.position = position;
            Destroy(obj, 2F);
        }


        /// <summary>
        /// Spawns the slash at once at the prefab's own position; the positioned overload below
        /// delays it and starts background scrolling instead.
        /// </summary>
        public void PlayUltSlashEff()
        {
            GameObject obj = Instantiate(UltSlashPrefab) as GameObject;
            Destroy(obj, 2F);
        }

        public void PlayUltSlashEff(Vector3 position)
        {
            StartCoroutine(PlayUltSlash(position));
        }

        /// <summary>
        /// Yields Waits.Wait 14 times before starting UltBGScroller at position and spawning the
        /// slash. position only drives the scroller, so the slash itself still appears at the
        /// prefab position.
        /// </summary>
        IEnumerator PlayUltSlash(Vector3 position)
        {
            for (int i = 0; i < 14; i++)
            {
                yield return Waits.Wait;
            }

            Singleton<UltBGScroller>.Instance.StartScroll(position);

            GameObject obj = Instantiate(UltSlashPrefab) as GameObject;
            Destroy(obj, 2F);

        }

        /// <summary>
        /// Returns an instance at the world origin and never destroys it, so the caller owns it.
        /// </summary>
        public GameObject GetPositionObj()
        {
            GameObject obj = Instantiate(UltPositionPrefab) as GameObject;
            obj.transform.position = Vector3.zero;

            return obj;
        }


        public void PlayUltEndCutIn()
        {
            Animator animator = UIRoot.GetComponent<Animator>();
            animator.SetBool("UltMode", false);
        }

        /// <summary>
        /// Each map-colour call only sets its own Animator bool to true; none of them clears the
        /// other two here.
        /// </summary>
        public void ChangeMapColorDefault()
        {
            Animator animator = Background.GetComponent<Animator>();
            animator.SetBool("default", true);
        }

        public void ChangeMapColorBlack()
        {
            Animator animator = Background.GetComponent<Animator>();
            animator.SetBool("black", true);
        }
        public void ChangeMapColorWhite()
        {
            Animator animator = Background.GetComponent<Animator>();
            animator.SetBool("white", true);
        }

        /// <summary>
        /// Parented under parent with position taken as local, and destroyed when the first
        /// Animation found in its children stops playing.
        /// </summary>
        public GameObject PlayPlayerDieEffect(Transform parent, Vector3 position)
        {
            GameObject obj = Instantiate(playerDieEffectPrefab) as GameObject;

            obj.transform.parent = parent;
            obj.transform.localPosition = position;

            StartCoroutine(DestroyEffect(obj.GetComponentInChildren<Animation>(), obj));

            return obj;
        }

        /// <summary>
        /// Same placement and removal as the player death effect, using the computer-side prefab.
        /// </summary>
        public GameObject PlayComDieEffect(Transform parent, Vector3 position)
        {
            GameObject obj = Instantiate(comDieEffectPrefab) as GameObject;

            obj.transform.parent = parent;
            obj.transform.localPosition = position;

            StartCoroutine(DestroyEffect(obj.GetComponentInChildren<Animation>(), obj));

            return obj;
        }

        /// <summary>
        /// Both assist effects are placed in world space and returned without any scheduled
        /// destroy, so removing them is the caller's job.
        /// </summary>
        public GameObject PlayAssistInAnim(Vector3 position)
        {
            GameObject obj = Instantiate(AssistInEffect) as GameObject;

            obj.transform.position = position;

            return obj;
        }


        public GameObject PlayAssistOutAnim(Vector3 position)
        {
            GameObject obj = Instantiate(AssistOutEffect) as GameObject;
            
            obj.transform.position = position;

            return obj;

        }
        /// <summary>
        /// The boss HP bar goes to a fixed world position (-10, 280, 0) under UIRoot, while the
        /// other sliders take a position from the caller. SetSiblingIndex(0) makes each slider the
        /// first child, so it draws behind UIRoot's other children.
        /// </summary>
        public GameObject InstanceBossEnemyHpSlider()
        {
            GameObject instan = Instantiate(BossEnemyHpSlider);
            
            RectTransform trans = instan.GetComponent<RectTransform>();

            trans.SetParent(UIRoot);
            trans.position = new Vector3(-10, 280, 0);
            trans.localScale = Vector3.one;
            trans.SetSiblingIndex(0);

            return instan;


        }
        public GameObject InstanceMidBossEnemyHpSlider(Vector3 position)
        {
            GameObject instan = Instantiate(MidBossEnemyHpSlider);
            RectTransform trans = instan.GetComponent<RectTransform>();

            trans.SetParent(UIRoot);
            trans.position = position;
            trans.localScale = Vector3.one;
            trans.SetSiblingIndex(0);

            return instan;
        }
        public GameObject InstanceLesserEnemyHpSlider(Vector3 position)
        {
            GameObject instan = Instantiate(LesserEnemyHpSlider);
            RectTransform trans = instan.GetComponent<RectTransform>();

            trans.SetParent(UIRoot);
            trans.position = position;
            trans.localScale = Vector3.one;
            trans.SetSiblingIndex(0);

            return instan;
        }
        public GameObject InstancePlayerHpSlider(Vector3 position)
        {

            GameObject instan = Instantiate(PlayerHpSlider);

            RectTransform trans = instan.GetComponent<RectTransform>();

            trans.SetParent(UIRoot);
            trans.position = position;
            trans.localScale = Vector3.one;
            trans.SetSiblingIndex(0);

            return instan;

        }

        //状態異常
        public GameObject PlayStatusAilmentEffect(Transform parent, StatusChanges type)
        {

            int NO = (int)type - 1; //-1は、暫定処理

            // Returns null without spawning anything when the index is outside the array or the
            // slot is empty, so callers must handle null; an enum value of 0 gives index -1 and is
            // rejected.
            if (NO < 0 || NO >= StatusAilmenetEffect.Length || StatusAilmenetEffect[NO] == null)
                return null;


            // The lasting effect is returned for the caller to keep, and the entry effect, when
            // its slot is set, spawns beside it and is destroyed after two seconds. With a null
            // parent, both stay at their prefab positions.
            GameObject obj = Instantiate(StatusAilmenetEffect[NO]) as GameObject;
            GameObject ob = null;

            if (StatusAilmenetInEffect[NO] != null)
                ob = Instantiate(StatusAilmenetInEffect[NO]) as GameObject;

            if (parent != null)
            {

                obj.transform.parent = parent;
                obj.transform.localPosition = Vector3.zero;

                if (ob != null)
                {
                    ob.transform.parent = parent;
                    ob.transform.localPosition = Vector3.zero;
                }

            }


            if (ob != null)
                Destroy(ob, 2.0f);

            return obj;

        }

        public void PlayStatusAilmentInEffect(Transform parent, StatusChanges type)
        {

            int NO = (int)type - 1; //-1は、暫定処理

            // Spawns only the two-second entry effect and returns nothing, leaving any lasting
            // effect untouched.
            if (NO < 0 || NO >= StatusAilmenetEffect.Length || StatusAilmenetInEffect[NO] == null)
                return;

                GameObject obj = Instantiate(StatusAilmenetInEffect[NO]) as GameObject;

                if (parent != null)
                {

                    obj.transform.parent = parent;
                    obj.transform.localPosition = Vector3.zero;

                }
                Destroy(obj, 2.0f);
        }

        public void PlaySkillName(string skillName)
        {
            // Deactivating and then reactivating restarts the object, so a name requested while
            // one is still shown begins again.
            SkillName.SetActive(false);
            SkillName.SetActive(true);
            SkillName.transform.FindChild("SkillName").GetComponent<Text>().text = skillName;
        }

        public void PlayUltName(string skillName)
        {
            // Only replaces the text; unlike PlaySkillName, it does not toggle UltName's active
            // state.
            UltName.transform.FindChild("SkillName").GetComponent<Text>().text = skillName;
        }

        /// <summary>
        /// Tints the _Color of each child Renderer's material with the colour from
        /// getStatusEffectColor; reading Renderer.material gives each renderer its own material
        /// instance.
        /// </summary>
        void changeEffectColor(StatusChanges type, GameObject obj)
        {

            Color color = getStatusEffectColor(type);

            Transform[] transarray = obj.GetComponentsInChildren<Transform>();
            foreach (Transform trans in transarray)
            {
                if (trans.GetComponent<Renderer>() != null && trans.GetComponent<Renderer>().material != null)
                    trans.GetComponent<Renderer>().material.SetColor("_Color", color);

            }


        }

        /// <summary>
        /// Concentrate maps to red, and every other status falls back to white.
        /// </summary>
        Color getStatusEffectColor(StatusChanges type)
        {

            Color color = Color.white;
            switch (type)
            {
                case StatusChanges.Concentrate:
                    color = Color.red;
                    break;


            }

            return color;
        }



        public IEnumerator PlayWarningEffect(WaveMonsterDataModel wave)
        {
            // Shows the warning for CameraManager's FocusTime in seconds, then hides it again.
            WarningEffect.SetActive(true);

            yield return new WaitForSeconds(PhotonSingleton<CameraManager>.Instance.FocusTime);

            WarningEffect.SetActive(false);
        }

        public IEnumerator PlayBossEntryEffect(float posX,System.Action endDel)
        {

            // Placed at posX with y 0; the coroutine waits until DestroyEffect has seen the
            // Animation stop and removed the object, and only then calls endDel, which must not be
            // null.
            GameObject eff = Instantiate(BossEntryEffect) as GameObject;

            Vector2 pos = new Vector2(posX, 0);
            eff.transform.position = pos;

            yield return StartCoroutine(DestroyEffect(eff));

            endDel();

        }


        public IEnumerator WaitWaveEffect(GameObject effect,float waitTime)
        {

            // Moves the banner to state 2, then polls Time.time until waitTime seconds pass before
            // hiding it; a waitTime of zero or less hides it on the first run without yielding.
            effect.GetComponent<Animator>().SetInteger("wave", 2);

            float startTime = Time.time;

            while (Time.time - startTime < waitTime)
            {
                yield return Waits.Wait;
            }

            effect.SetActive(false);

            yield break;
        }

        /// <summary>
        /// Polls once per Waits.Wait until the root Animation's default clip stops, so the object
        /// needs an Animation with a clip assigned.
        /// </summary>
        IEnumerator DestroyEffect(GameObject effect)
        {
            while (effect.GetComponent<Animation>().IsPlaying(effect.GetComponent<Animation>().clip.name))
            {
                yield return Waits.Wait;
            }
            Destroy(effect);
            yield break;
        }

        /// <summary>
        /// Waits a flat three seconds, whatever the Animator's state, before destroying the effect.
        /// </summary>
        IEnumerator DestroyEffect(Animator anim, GameObject effect)
        {
            yield return new WaitForSeconds(3);

            Destroy(effect);
            yield break;
        }

        /// <summary>
        /// Same polling as the GameObject overload, but on a given Animation, such as one found
        /// among the children.
        /// </summary>
        IEnumerator DestroyEffect(Animation anim, GameObject effect)
        {
            while (anim.IsPlaying(anim.clip.name))
            {
                yield return Waits.Wait;
            }

            Destroy(effect);
            yield break;
        }
        
        public Transform GetTargetIcon()
        {
            // The target icon goes under UIRoot at sibling index 0, so it draws behind the other
            // UI. It is returned as its Transform, and nothing here destroys it.
            GameObject obj = Instantiate(TargetIconPrefab) as GameObject;
            obj.transform.SetParent(UIRoot);
            obj.GetComponent<RectTransform>().SetSiblingIndex(0);

            return obj.GetComponent<Transform>();
        }

        public void CreateLoadPrefab()
        {
            // Covers the whole screen: parent to UIRoot, reset scale and local position, then size
            // it to Screen.width × Screen.height.
            loading = Instantiate(LoadingPrefab) as GameObject;
            loading.transform.SetParent(UIRoot);
            loading.transform.localScale = new Vector3(1f,1f,1f);
            loading.transform.localPosition = Vector3.zero;
            loading.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        }

        public void DeleteLoadPrefab()
        {
            Destroy(loading);
        }


    }
}
