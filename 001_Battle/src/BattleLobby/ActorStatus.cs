/*
 * Base status holder for lobby actors: it stores serialized stats behind read-only properties and
 * sends parameter setup to every client through Photon. SetParams and UpdateParams broadcast RPCs
 * whose handlers are virtual. This base version only stores the unit ID. Setup, UpdateParamsRPC
 * and Raise do nothing here and Hit returns false, so derived classes supply the real behaviour.
 * Awake calls Setup once.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace BattleLobby
{
    public class ActorStatus : Photon.MonoBehaviour
    {
        protected Actor actor;
        [SerializeField]
        protected int unitID;
        [SerializeField]
        protected int level;
        [SerializeField]
        protected int hp;
        /// <summary>
        /// IsAlive compares this value, not HP, so an actor counts as dead once it reaches 0 or
        /// less.
        /// </summary>
        [SerializeField]
        protected int remainHP;
        [SerializeField]
        protected int bp;
        [SerializeField]
        protected int remainBP;
        [SerializeField]
        protected int atk;
        [SerializeField]
        protected int agi;
        [SerializeField]
        protected int gravity;
        [SerializeField]
        protected int barrier;
        [SerializeField]
        protected int ai;
        [SerializeField]
        protected Battle.Condition condition;
        [SerializeField]
        protected Battle.ActorType actorType;
        [SerializeField]
        protected Race race;
        [SerializeField]
        protected Job job;
        [SerializeField]
        protected OperationType operationType;
        /// <summary>
        /// Starts as None until something assigns a party.
        /// </summary>
        [SerializeField]
        protected PartyType partyType = PartyType.None;
        /// <summary>
        /// Both collections start empty at construction; the dictionary is keyed by a short.
        /// </summary>
        protected IList<BaseStatusChange> statusChangesList = new List<BaseStatusChange>();
        protected IDictionary<short, StatusAilmentStack> statusAilmentStacks = new Dictionary<short, StatusAilmentStack>();

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public int UnitID
        {
            get { return unitID; }
        }

        public int Level
        {
            get { return level; }
        }
        public int HP
        {
            get { return hp; }
        }
        public int RemainHP
        {
            get { return remainHP; }
        }
        public int BP
        {
            get { return bp; }
        }
        public int RemainBP
        {
            get { return remainBP; }
        }
        public int Atk
        {
            get { return atk; }
        }
        public int Agi
        {
            get { return agi; }
        }
        public int Gravity
        {
            get { return gravity; }
        }
        public int Barrier
        {
            get { return barrier; }
        }
        public int AI
        {
            get { return ai; }
        }
        public Battle.Condition Condition
        {
            get { return condition; }
        }
        public Battle.ActorType ActorType
        {
            get { return actorType; }
        }
        public Race Race
        {
            get { return race; }
        }
        public Job Job
        {
            get { return job; }
        }
        public OperationType OperationType
        {
            get { return operationType; }
        }
        public PartyType PartyType
        {
            get { return partyType; }
        }
        public bool IsAlive
        {
            get { return 0 < remainHP; }
        }
        private void Awake()
        {
            // Setup runs once per instance from Unity's Awake, so overrides get a hook when the
            // object is created.
            Setup();
        }
        protected virtual void Setup()
        {

        }

        public void SetParams(int unitID, int num)
        {
            // The RPC goes to all clients including the caller, and each copy runs SetParamsRPC;
            // the base handler stores unitID and ignores num.
            photonView.RPC("SetParamsRPC", PhotonTargets.All, unitID, num);
        }

        public void UpdateParams(int num)
        {
            // Broadcast to every client; the base handler ignores num, so anything happens only in
            // an override.
            photonView.RPC("UpdateParamsRPC", PhotonTargets.All, num);
        }

        [PunRPC]
        protected virtual void SetParamsRPC(int unitID, int num)
        {
            this.unitID = unitID;
        }

        [PunRPC]
        protected virtual void UpdateParamsRPC(int num)
        {
        }

        /// <summary>
        /// 体力が変化する
        /// </summary>
        public virtual bool Hit(HitParams hitParams)
        {
            // The base returns false for every hit; an override supplies the actual HP change.
            return false;
        }

        public virtual void Raise()
        {

        }

        /// <summary>
        /// Per-ailment counters held in statusAilmentStacks.
        /// </summary>
        protected class StatusAilmentStack
        {
            public int BaseRegist;
            public int Regist;
            public int Stack;
            public int Count;

            public bool IsStackCharged
            {
                // True once Stack reaches Regist; with Regist 3, a Stack of 3 or more gives true
                // and a Stack of 2 gives false.
                get { return Regist <= Stack; }
            }
        }
    }
}
