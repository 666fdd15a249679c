/*
 * Drives the particles of TargetParticle as collectable coins: each frame it reads them, changes
 * their positions and velocities, and writes them back. OnEnable restarts the system, and a
 * coroutine then resets each live particle's Coin record and gathers the particles at this
 * object's position. In Update each coin moves through State. None coins fall with damping,
 * gravity and floor bounces. A coin within CollectDistance of Player, or one released by the
 * lifetime rule under MoveType.Pursuer, becomes Pursuer and moves in screen space toward
 * GetmovePosition. On arrival it bursts CoinGetParticle, is hidden, turns Getting and fires
 * ParticleHitCallback. Coin records are matched to particles by array index.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using Battle;

namespace Proto
{
    public class ParticleCollision : MonoBehaviourCustom
    {
        public enum State
        {
            None=0,
            Pursuer,
            Getting
        }

        public enum MoveType
        {
            Pursuer = 0,
            GravityOnly,
        }

        /// <summary>
        /// Per-particle record: isHit marks that its screen position was captured for the move,
        /// bound marks that it has come to rest on the floor, and floorHeight shifts its floor
        /// line.
        /// </summary>
        public class Coin
        {
            public bool isHit;
            public bool bound;
            public State state;
            public float floorHeight; 

            public Coin()
            {
                Init();
            }
            public void Init()
            {
                isHit = false;
                bound = false;
                state = State.None;
                // The offset ranges from -0.1 to 0.1 and is added to FloorHeight in the floor test
                // of Update.
                floorHeight = Random.Range(-0.1f, 0.1f);
            }
        }

        /// <summary>
        /// Fraction of speed kept, turned upward, on a floor bounce; e.g. 0.5 turns a y velocity of
        /// -4 into 2.
        /// </summary>
        public float BounceFactor = 0.5f;
        public float CollectDistance = 1f;
        public int EmitterCount = 20;        
        public float Gravity = 19.6f;
        public MoveType Type = MoveType.GravityOnly;


        public ParticleSystem TargetParticle;
        /// <summary>
        /// コイン取得時のパーティクル
        /// </summary>
        public ParticleSystem CoinGetParticle;
        /// <summary>
        /// 床の高さ
        /// </summary>
        public float FloorHeight;
        /// <summary>
        /// パーティクルの親オブジェクト
        /// </summary>
        public GameObject ParticleRoot;
        public Transform Player;
        /// <summary>
        /// パーティクルの制御用配列
        /// </summary>
        private ParticleSystem.Particle[] coinParticles;
        /// <summary>
        /// コインに入力用
        /// </summary>
        private float collectSqrDistance;
        public float StartDelay;
        /// <summary>
        /// ドロップアイテムの移動が成功した時の処理
        /// </summary>
        public UnityEvent ParticleHitCallback;

        public DropItemType ItemType;
        private Vector2[] pixelPosition;

        private Coin[] coins;

        void Awake()
        {
            // Every per-particle array is sized to maxParticles, so GetParticles always has room
            // and index i names the same slot in each array.
            coinParticles = new ParticleSystem.Particle[TargetParticle.maxParticles];
            coins = new Coin[TargetParticle.maxParticles];
            // Squared once here so that Update can compare squared distances; e.g. a
            // CollectDistance of 1.5 gives 2.25.
            collectSqrDistance = CollectDistance * CollectDistance;
            pixelPosition = new Vector2[TargetParticle.maxParticles];
        }

        private IEnumerator start()
        {
            // パーティクシの生成ため1フレーム停止
            yield return new WaitForEndOfFrame();
            // パーティクル配列制御用の配列を取る
            int count = TargetParticle.GetParticles(coinParticles);

            // Only the first count slots are reset. Slots at or beyond that count keep whatever
            // record they had, which is null on the first enable, and Update skips null records.
            for (int i = 0; i < count; i++)
            {
                if (coins[i] == null)
                    coins[i] = new Coin();

                coins[i].Init();

                // コインを再配置する
                coinParticles[i].position = this.transform.position;
            }
            TargetParticle.SetParticles(coinParticles, count);
        }

        void OnEnable()
        {
            ParticleRoot.SetActive(true);
            // Stop then Play, so that playback starts again on every enable before start() reads
            // the particles.
            TargetParticle.Stop();
            TargetParticle.Play();
            StartCoroutine(start());
        }

        void Update()
        {
            // パーティクルの制御配列に値を取得
            int count = TargetParticle.GetParticles(coinParticles);
			
            if (count <= 0)
                return;

            for (int i = 0; i < count; i++)
            {
                if (coins[i] != null)
                {

                    // Collection and the screen-space move run only while Player is set; the floor
                    // physics below run either way.
                    if (Player != null)
                    {
                        //////////////////
                        //////コインに入力判定
                        //////////////////
                        var isDistance = ((Vector2)coinParticles[i].position - (Vector2)Player.position).sqrMagnitude < collectSqrDistance;
                        
                        // isDistance compares x and y only, because the Vector2 casts drop z, and
                        // it compares against the squared radius, so no square root is taken.
                        if (!coins[i].isHit && isDistance)
                        {
                            // Velocity is zeroed so that particle motion no longer adds to the
                            // screen-space move. The continue skips the rest of this frame for the
                            // coin, so its move starts on the next Update.
                            if (coins[i].state == State.Pursuer || coins[i].state == State.None)
                            {
                                pixelPosition[i] = Camera.main.WorldToScreenPoint(coinParticles[i].position);
                                coins[i].isHit = true;
                                coinParticles[i].velocity = Vector3.zero;
                                // コインが入力できるオブジェクトに入った
                                coins[i].state = State.Pursuer;
                                
                                continue;
                            }
                        }
                        /////////////////
                        ///コイン入力開始
                        /////////////////
                        if (coins[i].state == State.Pursuer || (coins[i].isHit && coins[i].state != State.Getting))
                        {
                            // This branch also catches coins made Pursuer by the lifetime rule
                            // without a hit; their screen position is captured here on the first
                            // pass.
                            if (!coins[i].isHit)
                            {
                                pixelPosition[i] = Camera.main.WorldToScreenPoint(coinParticles[i].position);
                                coins[i].isHit = true;
                            }

                            // Each frame covers 1/lifetime of the remaining gap, and the whole
                            // gap once lifetime drops below 1.
                            pixelPosition[i] += ( Vector2 )getVelocity( GetmovePosition( ItemType )
                                , pixelPosition[i]
                                , coinParticles[i].lifetime);

                            // Converts back to world space at the particle's current screen depth,
                            // so only its x and y on screen change.
                            coinParticles[i].position = Camera.main.ScreenToWorldPoint(new Vector3(pixelPosition[i].x, pixelPosition[i].y, Camera.main.WorldToScreenPoint(coinParticles[i].position).z));

                            // A coin counts as arrived once it is within 10 pixels of the target
                            // point.
                            isDistance = Vector2.Distance(pixelPosition[i], GetmovePosition(ItemType)) < 10f;
                            // 入力移動時間終了
                            if (isDistance)
                            {
                                emitCoinGetParticle(coinParticles[i].position);
                                // コインを隠す
                                coinParticles[i].position = new Vector3(-100, -100, -100);
                                // コイン入力終了
                                coins[i].state = State.Getting;
                                // Getting coins match neither the move branch nor the None branch,
                                // so from here on they stay hidden where they were put.
                                ParticleHitCallback.Invoke();
                            }
                        }
                    }
                    ////////////////
                    //床反発の判定
                    ////////////////
                    if (coins[i].state == State.None)
                    {
                        // Each Update keeps 98% of the velocity, so after 10 frames about 82%
                        // remains.
                        coinParticles[i].velocity *= 0.98f;

                        // コインの最終的な落ちってこない y座標の調整.
                        if (!coins[i].bound)
                        {
                            coinParticles[i].velocity += Vector3.up * -Gravity * Time.deltaTime;
                        }

                        // e.g. with FloorHeight 0 and a floorHeight of -0.05, the test fires once
                        // y drops below -0.05.
                        if (coinParticles[i].position.y < FloorHeight + coins[i].floorHeight)
                        {
                            // Above a speed of 1.5 a downward-moving coin bounces. A slower coin
                            // is marked bound, which also stops gravity, and is halted.
                            if (coinParticles[i].velocity.magnitude > 1.5f)
                            {
                                if (coinParticles[i].velocity.y < 0)
                                {
                                    coinParticles[i].velocity = new Vector3(
                                        coinParticles[i].velocity.x,
                                        coinParticles[i].velocity.y * -BounceFactor,
                                        coinParticles[i].velocity.z);
                                }
                            }
                            else
                            {
                                coins[i].bound = true;
                                coinParticles[i].velocity = Vector3.zero;
                            }
                        }
                        ////////
                        //初期設定はこちら
                        ////////
                        if (0 < coinParticles[i].lifetime && coinParticles[i].lifetime < (TargetParticle.startLifetime - (StartDelay))
                            && coins[i].isHit == false
                            && Type == MoveType.Pursuer)
                        {
                            // スタート地点から移動開始
                            coins[i].state = State.Pursuer;
                            // Particle lifetime counts down. With startLifetime 5 and StartDelay
                            // 1, this branch runs once less than 4 remains, about one second after
                            // birth. Zeroing velocity hands the coin over to the screen-space
                            // move.
                            coinParticles[i].velocity = Vector3.zero;
                        }
                    }
                }
            }

            TargetParticle.SetParticles(coinParticles, count);
        }


        Vector3 getDistance(Vector3 p1, Vector3 p2)
        {
            return p1 - p2;
        }
        /// <summary>
        /// A time below 1 is raised to 1, so one step never overshoots; e.g. a gap of 200 with time
        /// 4 gives 50, and with time 0.5 gives the whole 200.
        /// </summary>
        Vector3 getVelocity(Vector3 target, Vector3 obj, float time)
        {
            if (time < 1)
            {
                time = 1f;
            }

            var length = getDistance(target, obj);
            return length / time;
        }

        void emitCoinGetParticle(Vector3 position)
        {
            // 6個hitParticleを出す
            CoinGetParticle.Emit(6);

            // パーティクルの制御と値取得用の配列
            ParticleSystem.Particle[] ptc = new ParticleSystem.Particle[CoinGetParticle.particleCount];
            // The array is sized after the burst and takes every live particle, older ones too.
            // All of them are moved near position by 0 to 0.2 in x and y.
            int count = CoinGetParticle.GetParticles(ptc);

            for (int j = 0; j < count; j++)
            {
                Vector3 tmpPosition = new Vector3(Random.Range(-0f, 0.2f), Random.Range(-0f, 0.2f), 0);
                // シーソーと床が近すぎると床ぽよんが見えなくなる為、パーティクルの出現位置を抑えた上にずらす
                ptc[j].position = position + tmpPosition;
            }
            CoinGetParticle.SetParticles(ptc, count);
        }


        public Vector2 GetinfoPosition(DropItemType type)
        {
            return Vector2.zero;
        }

        public Vector3 GetmovePosition(DropItemType type)
        {
            var vec = GetinfoPosition(type);
            // Scales a 0 to 1 position to pixels; e.g. (0.5, 0.25) on a 1920 by 1080 screen gives
            // (960, 270), with z 0 once returned as a Vector3.
            vec = new Vector2(vec.x * (int)Screen.width, vec.y * (int)Screen.height);
            return vec;
        }
    }
}
