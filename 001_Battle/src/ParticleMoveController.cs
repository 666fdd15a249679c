/*
 * Moves the particles of one stage of a ParticleEmitController chain. ParticleCustomize positions
 * the stage, emits EmitNum particles and gives each new particle a SetStatus entry at the same
 * index as in the particle buffer; FixedUpdate reads the particles, moves each by its stored type
 * and status, and writes them back. When a Gravity or Homing particle times out or reaches the
 * target, or a Drow2D particle is updated while its status is Move, the callback gets this stage's
 * index and the particle's position, which starts the next stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleMoveController : MonoBehaviourCustom
{
    public ParticleSystem ParticleSystemObj;        //パーティクルシステム

    public enum ParticleMoveType                    //移動タイプ
    {
        NoGravity, Gravity, Homing, Drow2D
    };
    public ParticleMoveType type;
    public enum ParticleStatus                      //状態
    {
        None, Move, Destroy
    };
    public ParticleStatus status;

    public int EmitNum;                             //エミットする量
    public float floorHeight;                       //床の高さ
    public float ActionLimit;                       //アクションする時の制限時間
    public float Gravity;                           //重力
    //パラメーター★

    public bool ActionLimitDestroy;                 //目標達成不可の時に削除するかどうか

    int listNum;                                    //パーティクル保存用

    ParticleEmitController.ParticleTarget target;   //目的地の情報取得用２
    System.Action<int,Vector3> action;                        //破壊時に関数を渡す

    ParticleSystem.Particle[] particleObj;          //パーティクル操作用

    float lastRealTime;                             //タイム管理
    float realDeltaTime;
    bool fastforward;                               //早送り用

    //パーティクル用のｓｔｒｕｃｔ
    public class SetStatus
    {
        public ParticleMoveType type;
        public ParticleStatus status;
        public float floorHeight;
        public float ActionLimit;
        public bool fastforward;

    }

    /// <summary>
    /// One SetStatus per particle, indexed like the particle buffer; each copies the stage settings
    /// at emit time, so later changes to the stage fields leave existing particles alone.
    /// </summary>
    List<SetStatus> particleList = new List<SetStatus>();

    

    //☆○パーティクルのセッティング (開始位置,アクション,目的地の情報)
    public void ParticleCustomize(int listNum,Vector3 position, System.Action<int,Vector3> action = null, ParticleEmitController.ParticleTarget target = null)
    {
        //以下target情報が存在しない場合の処理
        if (target == null)
        {
            // Without a target nothing is emitted; the callback runs at once with the given index
            // and position, letting the chain skip this stage.
            if (action != null)
            {
                action(listNum, position);
            }

            return;
        }
        this.listNum = listNum;
        //以下target情報が存在する場合の処理
        if (type == ParticleMoveType.Drow2D)                              //2Dの描写方法の場合
        {
            // A 2D stage needs both a target camera and a target object; without either it returns
            // without emitting or calling back.
            if (target.camera == null)
            {
                return;
            }
            if (target.targetObj == null)
            {
                return;
            }
            gameObject.transform.SetParent(target.GetTargetTransform());
            gameObject.transform.localPosition = new Vector3(0, 0, 0);
            gameObject.transform.localScale = Vector3.one;
        }
        else
        {
            gameObject.transform.position = position;
        }
        this.target = target;
        this.action = action;
        // Counted before the emit so the state loop below can tell new particles from those
        // already alive.
        int aliveBefore = GetAlivePaticleNum();
        ParticleSystemObj.Emit(EmitNum);                                            //以上カメラが移動しても位置がずれないように同じものにかぶせる

        if (particleObj == null)
        {
            // Allocated once at the system's maximum size and reused by every GetParticles call.
            particleObj = new ParticleSystem.Particle[ParticleSystemObj.maxParticles];          //配列の初期化
        }
        int particleCount = ParticleSystemObj.GetParticles(particleObj);                        //パーティクル数の取得

        // Newly emitted particles get fresh state. For example, 10 alive before the emit and 15
        // after sets entries 10 to 14, reusing or adding them; earlier entries keep their state.
        for (int i = Mathf.Min(aliveBefore, particleList.Count); i < particleCount; i++)
        {
            var tmpData = new SetStatus();
            tmpData.type = type;
            tmpData.status = status;
            tmpData.ActionLimit = ActionLimit;
            // Each particle's floor is offset randomly by up to 0.2 either way.
            tmpData.floorHeight = Random.Range(-0.2f, 0.2f) + floorHeight;
            tmpData.fastforward = fastforward;
            if (i < particleList.Count)
            {
                particleList[i] = tmpData;
            }
            else
            {
                particleList.Add(tmpData);
            }
        }
    }

    //☆指定範囲に入ったかを返す 
    bool TargetRange(ParticleSystem.Particle particle)
    {
        // Compares the squared 2D distance with targetRange itself, so targetRange is a squared
        // distance: 0.25 means within 0.5 units. Every hit also runs the target's own action.
        var flag = ((Vector2)particle.position - target.GetTargetPosition(Camera.main)).sqrMagnitude < target.targetRange;
        if (flag)
        {
            if (target.action != null)
            {
                target.action();
            }
        }
        return flag;
    }
    //☆重力を含んだ動き パーティクル番号
    void ParticleGravityMove(int num)
    {
        if (particleList[num].status == ParticleStatus.Destroy)
        {
            return;
        }
        else if (particleObj[num].lifetime < particleObj[num].startLifetime - particleList[num].ActionLimit || particleList[num].fastforward == true)                 //指定時間を超えた場合
        {

            // lifetime counts down from startLifetime, so this fires once the particle has lived
            // longer than ActionLimit: with startLifetime 3 and ActionLimit 1, when lifetime drops
            // below 2. Fast-forward ends it at once.
            particleList[num].status = ParticleStatus.Destroy;
            particleObj[num].velocity = Vector3.zero;
            if (action != null)
            {
                action(listNum, particleObj[num].position);
            }

            if (ActionLimitDestroy == true)
            {
                // With ActionLimitDestroy the particle is moved far away to 9999, 9999 rather than
                // killed.
                particleObj[num].position = new Vector3(9999, 9999, 0);
            }
            return;
        }
        
        else if (particleList[num].status == ParticleStatus.Move)
        {
            particleObj[num].velocity *= 0.98f;                                                                                     //空気抵抗っぽさ

            if (particleObj[num].position.y < 0 + particleList[num].floorHeight)										     //床の位置よりも下にあり
            {
                if (particleObj[num].velocity.y < 0)																				 //下向きのベクトルだった場合
                {

                    // Below the floor and falling: under speed 2.5 it rests with status None;
                    // faster, it bounces with half its vertical speed reversed, e.g. y -6 becomes
                    // 3.
                    if (particleObj[num].velocity.magnitude < 2.5f)
                    {
                        {
                            particleList[num].status = ParticleStatus.None;
                            particleObj[num].velocity = Vector3.zero;
                            return;
                        }
                    }
                    else																											//床にぶつかって跳ね返る処理
                    {
                        particleObj[num].velocity = new Vector3(particleObj[num].velocity.x, particleObj[num].velocity.y * -0.5f, particleObj[num].velocity.z);
                    }
                }
            }
            // Time.deltaTime read in FixedUpdate is the fixed step, so gravity and the 0.98
            // damping apply per physics step.
            particleObj[num].velocity += Vector3.up * -Gravity * Time.deltaTime;

            if (target != null && target.targetObj != null)
            {
                if(TargetRange(particleObj[num]))
            {
                particleList[num].status = ParticleStatus.Destroy;
                particleObj[num].velocity = Vector3.zero;
                if (action != null)
                {
                    action(listNum, particleObj[num].position);
                }

                if (ActionLimitDestroy == true)
                {
                    particleObj[num].position = new Vector3(9999, 9999, 0);
                }
                return;
            }
            }
        }
        else if (particleList[num].status == ParticleStatus.None)
        {
            // A resting particle can still be collected when the target comes within range.
            if (target != null && target.targetObj != null)
            {
                if (TargetRange(particleObj[num]))
                {
                    particleList[num].status = ParticleStatus.Destroy;
                    particleObj[num].velocity = Vector3.zero;
                    if (action != null)
                    {
                        action(listNum, particleObj[num].position);
                    }

                    if (ActionLimitDestroy == true)
                    {
                        particleObj[num].position = new Vector3(9999, 9999, 0);
                    }
                    return;
                }


            }
        }
    }
    //☆ベクトルの距離を返す
    Vector2 getDistance(Vector3 p1, Vector3 p2)
    {
        Vector3 v = p1 - p2;
        return new Vector2(v.x, v.y);
    }

    //☆速度を目標点まで到達できるように計算する関数
    Vector3 getVelocity(Vector3 target, Vector3 obj, float time)
    {
        // Returns the 2D offset toward target scaled by time, used as a position step rather than
        // a velocity; z is dropped.
        Vector2 Distance = getDistance(target, obj);
        return Distance * time;
    }
    //☆追尾する移動処理 パーティクル番号
    void ParticleHomingMove(int num)
    {
        if (particleList[num].status == ParticleStatus.Move)
        {
            if (target.targetObj != null)
            {
                    // Time lived so far, from the count-down lifetime.
                    float aliveval = particleObj[num].startLifetime - particleObj[num].lifetime;

                    if (ActionLimit - aliveval >= 0 &&!particleList[num].fastforward)                               //指定時間以内
                    {
                        // Each step covers the share of the remaining distance equal to the
                        // elapsed fraction of ActionLimit: with ActionLimit 1 and 0.25 s lived it
                        // moves a quarter of the way, and the share grows to 1 as the limit nears.
                        particleObj[num].position += getVelocity(target.GetTargetPosition(Camera.main), particleObj[num].position, 1f - ((ActionLimit - aliveval) / ActionLimit));
                    }
                    else                                                                                               //指定時間を超えたら
                    {
                        // Past the limit, or when fast-forwarding, the particle jumps onto the
                        // target.
                        particleObj[num].position = target.GetTargetPosition(Camera.main);
                    }

                    if (TargetRange(particleObj[num]))//指定範囲内であれば停止　二度アクション防止
                    {
                        // Status None suffices: later updates skip the Move branch, so the
                        // callback fires once per particle.
                        particleList[num].status = ParticleStatus.None;
                        particleObj[num].velocity = Vector3.zero;
                        if (action != null)
                        {
                            action(listNum,particleObj[num].position);
                        }
                        
                        if (ActionLimitDestroy == true)
                        {
                            particleObj[num].position = new Vector3(9999, 9999, 0);
                        }
                        return;
                    }
            }
        }
        
            // Velocity is zeroed on every path that reaches here, so homing particles move only by
            // the position steps above.
            particleObj[num].velocity = Vector3.zero;
        
    }
    //@指定位置まできたら停止
    void StopPositionParticle(int num)
    {
        // Drow2D particles fire both callbacks on the first update while their status is Move,
        // then switch to None so it happens only once.
        if (particleList[num].status == ParticleStatus.Move)
        {
            if (target != null)
            {
                if (target.action != null)
                {
                    target.action();
                }
            }
            if (action != null)
            {
                action(listNum, particleObj[num].position);
            }
            particleList[num].status = ParticleStatus.None;
        }
    }

    //@パーティクルを早送りにする処理
    public void SetFastforwardFlag(bool fastforward)
    {
        this.fastforward = fastforward;
    }
    /// <summary>
    /// Copies the stage flag onto particles already alive; SetFastforwardFlag alone covers only
    /// later emits.
    /// </summary>
    public void Fastforward()
    {

        for (int i = 0; i < particleList.Count; i++)
        {
            particleList[i].fastforward = fastforward;
        }
    }

    //@パーティクルの更新
    void UpdateParticle()
    {
        if (particleObj == null)
        {
            particleObj = new ParticleSystem.Particle[ParticleSystemObj.maxParticles];          //配列の初期化
        }
        // Particle is a struct, so changes go into this copied buffer and take effect only through
        // SetParticles below.
        int particleCount = ParticleSystemObj.GetParticles(particleObj);                        //パーティクル数の取得

        if (particleCount == 0)                                                                 //パーティクルがなかった場合
        {
            return;
        }

        for (int i = 0; i < particleCount; i++)                                                 //アクション開始
        {
            // particleList is read at the same index as the particle buffer; NoGravity particles
            // are left to the particle system.
            switch (particleList[i].type)
            {
                case ParticleMoveType.NoGravity: break;
                case ParticleMoveType.Gravity:
                    {
                        ParticleGravityMove(i);
                        break;
                    }
                case ParticleMoveType.Homing:
                    {
                        ParticleHomingMove(i);
                        break;
                    }
                case ParticleMoveType.Drow2D:
                    {
                        StopPositionParticle(i);
                        break;
                    }
            }
        }
        ParticleSystemObj.SetParticles(particleObj, particleCount);
    }
    //@パーティクルの値を渡す
    public int GetAlivePaticleNum()
    {
        if (particleObj == null)
        {
            particleObj = new ParticleSystem.Particle[ParticleSystemObj.maxParticles];          //配列の初期化
        }
        return ParticleSystemObj.GetParticles(particleObj);                        //パーティクル数の取得
    }
    //@パーティクルのクリア
    public void Clear()
    {
        // Drops all per-particle state together with the particles, so indices start fresh on the
        // next emit.
        SetFastforwardFlag(false);

        particleList.Clear();
        ParticleSystemObj.Clear();
    }

    //☆更新
    void FixedUpdate()
    {
        UpdateParticle();

        
    }
}
