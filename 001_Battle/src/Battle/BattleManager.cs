/*
 * Runs one battle scene on every client in a Photon room, from loading to result. Start loads
 * quest and master data and may restore a saved solo battle or rejoin a running multiplayer battle
 * through the server. It then connects (offline for solo) and waits on players' custom-property
 * phases before spawning this client's unit; the master client alone spawns NPC allies and each
 * wave's enemies. Waves advance through WaveClear, WaveClearRPC, WaveStart and BuildWave, and the
 * battle ends through BattleClearRPC, RaidBattleTimeUpRPC or GameOver and Retire, whose
 * RetireCoroutine posts the result query and changes scene. Shared flags such as InBattle,
 * IsBattleEnd, InOver and IsReconnecting gate the callbacks and RPCs, while room properties
 * (status, quest count) and player properties ("P", "rP") coordinate clients.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Battle
{
    /// <summary>
    /// Scene-level singleton that owns battle flow, spawning, death and continue counting, timer
    /// sync and the end-of-battle server query. Most RPCs here are sent through its photonView, so
    /// every client must have this component on the same view for the calls to arrive.
    /// </summary>
    public class BattleManager : PhotonSingleton<BattleManager>
    {
        /// <summary>
        /// Layout tables for spawn coordinates. X values are in raw units that GetPosition
        /// multiplies by 0.05, while Z values are used unscaled as depth. One instance lives for
        /// the whole battle, so the minion depth cursor carries across waves.
        /// </summary>
        private class UnitPosition
        {
            //とりあえず40x
            int[] playerPositionX = new int[] { -20, -40, -60, -80 };
            //とり当たり1040z
            int[] playerPositionZ = new int[] { 0, 1040, 1080, 1120 };
            //ボスはとりあえず2
            int[] bossPositionZ = new int[] { 40, 80 };
            //ボスMAX3
            int[] midBossPositionZ = new int[] { 120, 160, 200 };

            /// <summary>
            /// Depth cursor for minions. GetMinionZ moves it 40 deeper per call and wraps it back
            /// to this start value, so consecutive minions stand at different depths instead of
            /// overlapping.
            /// </summary>
            int minionPositionZ = 240;
            /// <summary>
            /// Largest vertical offset GetPositionY can return, reached at depth 1000 (+0.1) or
            /// depth 40 (-0.1).
            /// </summary>
            float MaxDifference = 0.1f;

            /// <summary>
            /// The constructor delegates to Initialize so the cursor start value is defined in one
            /// place.
            /// </summary>
            public UnitPosition()
            {
                Initialize();
            }

            public void Initialize()
            {
                // Puts the minion cursor back at its starting depth; the next GetMinionZ call then
                // returns 280.
                minionPositionZ = 240;
            }
            /// <summary>
            /// Maps depth to a small height offset that is linear around depth 520, where the
            /// offset is 0. Example: z = 240 gives (240 - 520) / 480 * 0.1 ≈ -0.058; z = 1000 gives
            /// +0.1.
            /// </summary>
            public float GetPositionY(float posZ)
            {
                float Difference = posZ - 520.0f;
                float DifferenceRatio = Difference / 480.0f;
                return MaxDifference * DifferenceRatio;
            }
            /// <summary>
            /// Player numbers are 1-based. Anything outside 1..4 falls back to the first slot, -20.
            /// Example: player 3 maps to -60, which GetPosition turns into world x = -3.0.
            /// </summary>
            public int GetAllyX(int playerNum)
            {
                if (playerNum < 1 || 4 < playerNum)
                {
                    return playerPositionX[0];
                }

                return playerPositionX[playerNum - 1];
            }
            /// <summary>
            /// Lines allies up in depth so they do not overlap. The controlled actor is pulled to z
            /// = 0, and each other ally, in the collection's iteration order, takes the next entry
            /// from index 1 upward: 1040, 1080, 1120.
            /// </summary>
            public void SetAllyPositionZ()
            {
                // Order here decides which ally gets which depth, because playerNum advances only
                // for non-controlled allies.
                ICollection<Actor> allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();

                int playerNum = 1;
                float z = 0.0f;
                foreach (Actor ally in allys)
                {
                    // Compares against the singleton's current MyActor, so after SwitchPlayerUnit
                    // or a continue the newly controlled unit is the one placed in front.
                    if (ally == PhotonSingleton<BattleManager>.Instance.MyActor)
                    {
                        z = 0.0f;
                    }
                    else
                    {
                        // Post-increment: the first other ally reads index 1 and the counter moves
                        // to 2, so index 0 is never used for other allies.
                        z = playerPositionZ[playerNum++];
                    }

                    // Only z is replaced; x and y keep their current values.
                    Vector3 pos = ally.transform.position;
                    pos.z = z;
                    ally.transform.position = pos;
                }
            }

            /// <summary>
            /// Pre-increments the cursor and returns the new depth, wrapping after it passes 1000.
            /// Trace: from 240 the first call returns 280. From 960 it returns 1000 with no wrap,
            /// because 1000 &lt; 1000 is false. The next call returns 1040 and resets the cursor to
            /// 240, so returned depths run from 280 to 1040.
            /// </summary>
            public int GetMinionZ()
            {
                int pos = minionPositionZ += 40;

                // The wrap is checked after the value to return has been taken, so the call that
                // crosses 1000 still returns the deeper value.
                if (1000 < minionPositionZ)
                {
                    minionPositionZ = 240;
                }

                return pos;
            }

            /// <summary>
            /// Mid-boss slots 0, 1 and 2 map to depths 120, 160 and 200. Any other index falls back
            /// to slot 0.
            /// </summary>
            public int GetMidBossZ(int midBossNum)
            {
                if (midBossNum < 0 || 2 < midBossNum)
                {
                    return midBossPositionZ[0];
                }

                return midBossPositionZ[midBossNum];
            }
            /// <summary>
            /// Boss slot 0 maps to depth 40 and slot 1 to depth 80. Negative indexes and indexes
            /// above 2 fall back to depth 40.
            /// </summary>
            public int GetBossZ(int bossNum)
            {
                if (bossNum < 0 || 2 < bossNum)
                {
                    return bossPositionZ[0];
                }

                return bossPositionZ[bossNum];
            }
        }

        /// <summary>
        /// Record of a party member who left before the battle began, so the master can still spawn
        /// that member's unit as an NPC. OnPhotonPlayerDisconnected fills it from the quest data's
        /// user and unit slots.
        /// </summary>
        private class DisconnectedUserData
        {
            /// <summary>
            /// Account ID compared against the quest data's userId1..userId4.
            /// </summary>
            public long UserID;
            public int UnitID;
            /// <summary>
            /// 1-based party slot, used by GetAllyX to choose the spawn column.
            /// </summary>
            public int PlayerNum;
        }

        /// <summary>
        /// Snapshot of one ally's stats taken when the battle ends by clear or raid time-up.
        /// BattleClearRPC and RaidBattleTimeUpRPC match allies to result entries by user and unit
        /// ID and append these to ResultUnitParamList.
        /// </summary>
        public struct ResultUnitParam
        {
            public long UserID;
            public long UniqueUnitID;
            public int Atk;
            public int Hp;
            public int Agi;
        }
        #region SerializeField

        #endregion

        #region Constants

        /// <summary>
        /// Photon resource names. Friend units are instantiated per player, and enemy, boss and
        /// trainer units as room-owned scene objects.
        /// </summary>
        private const string friendPrefabResourceName = "PhotonFriendUnit";
        private const string minionPrefabResourceName = "PhotonEnemyUnit";
        private const string midBossPrefabResourceName = "PhotonMidBossUnit";
        private const string bossPrefabResourceName = "PhotonBossUnit";
        private const string raidBossPrefabResourceName = "PhotonRaidBossUnit";
        private const string trainerPrefabResourceName = "PhotonTrainerUnit";

        /// <summary>
        /// Relative continue endpoints. ContinueCoroutine appends one to the development server
        /// path, chosen by quest type and event type.
        /// </summary>
        private const string storyQuestContinueUrl = "api/quest/story/continue";
        private const string battleStepContinueUrl = "api/step/battle/continue";
        private const string multiContinueUrl = "api/quest/multi/continue";
        private const string eventContinueUrl = "api/quest/event/multi/continue";
        private const string raidContinueUrl = "api/quest/event/raid/continue";
        private const string soloExpContinueUrl = "api/quest/experience/continue";
        private const string guildRaidContinueUrl = "api/guild/dimension/quest/continue";

        /// <summary>
        /// Relative result endpoints. RetireCoroutine appends one to the server program path when a
        /// battle is abandoned or lost.
        /// </summary>
        private const string multiUrl = "api/quest/multi/result";
        private const string storyUrl = "api/quest/story/result";
        private const string battleStepUrl = "api/step/battle/result";
        private const string eventUrl = "api/quest/event/multi/result";
        private const string raidResultUrl = "api/quest/event/raid/result";
        private const string soloExpUrl = "api/quest/experience/result";
        private const string GuildRaidResultUrl = "api/guild/dimension/quest/result";
        #endregion

        #region Variables

        /// <summary>
        /// Root of the in-battle UI. Start hides it during loading and shows it once units exist.
        /// When it is unassigned Start returns immediately and the battle never begins.
        /// </summary>
        public GameObject BattleUI;
        /// <summary>
        /// When set, Start, Update, OnApplicationPause and OnApplicationQuit return early, so this
        /// component can sit in a scene without running a battle.
        /// </summary>
        public bool IsGachaItemScene;

        /// <summary>
        /// Quest parameters for this battle. Initialize refreshes them from GameDataManager, and
        /// Start reads them again after tutorial setup, because that setup replaces the quest data.
        /// </summary>
        public GameDataManager.QuestData CurrentQuestData = null;
        /// <summary>
        /// Saved solo or return-battle data. PlayerNum 0 selects the solo path in Start, and it
        /// also seeds HeartMax.
        /// </summary>
        public ReturnSoloBattleManager.ReturnSoloBattleData ReturnSoloBattleData = null;
        public ReturnSoloBattleManager.ReturnSoloBattleEverySecondData ReturnSoloBattleEverySecondData = null;
        public ReturnSoloBattleManager.ReturnSoloBattleWaveStartData ReturnSoloBattleWaveStartData = null;
        /// <summary>
        /// Training mode uses trainer prefabs, skips wave banners, auto battle and result queries,
        /// and returns to the unit scene.
        /// </summary>
        public bool IsTrainingMode = false;
        public bool IsAutoMode = false;
        /// <summary>
        /// Solo battles run offline, skip phase waits and master transfer, and can be saved and
        /// resumed through ReturnSoloBattleManager.
        /// </summary>
        public bool IsSoloBattle = false;
        /// <summary>
        /// True only when a solo battle is resumed after a relaunch from the title or loading
        /// scene, which triggers the server return query and the death-state restore.
        /// </summary>
        public bool IsReturnSoloBattle = false;
        public bool IsRaidBattle = false;
        public bool IsRaidBossKilled = false;
        /// <summary>
        /// Per-part raid damage keyed by part ID. SyncRaidBossDamages fills it, and on raids with
        /// other players the master's copy replaces it on all clients.
        /// </summary>
        public Dictionary<int, long> PartsDamages = new Dictionary<int, long>();
        /// <summary>
        /// Per-part health at raid start, compared with RaidBossHealth to derive PartsDamages.
        /// RetireCoroutine also uses its keys to list every part with zero damage.
        /// </summary>
        public Dictionary<int, long> StartRaidBossHealth = new Dictionary<int, long>();
        public Dictionary<int, long> RaidBossHealth = new Dictionary<int, long>();
        /// <summary>
        /// Obscured totals for raid boss health, cast to long before arithmetic. RaidBossTotalDmg
        /// is derived from them at clear or time-up.
        /// </summary>
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong StartRaidBossRemainTotalHP = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong RaidBossRemainTotalHP = 0;
        public long RaidBossTotalDmg = 0;

        public bool IsEnemyUsedSummon = false;

        /// <summary>
        /// Unit ID this client spawns at start. SwitchPlayerUnit and ContinueRPC overwrite it with
        /// the unit currently controlled.
        /// </summary>
        public int MyUnitID = 0;
        /// <summary>
        /// Holds the photon view ID (not the unit ID) of the unit first spawned for this client, so
        /// ContinueRPC can hand control back to it in solo-type quests.
        /// </summary>
        public int DefaultMyUnitID = 0;
        /// <summary>
        /// 1-based party slot of this client, passed to GetAllyX when spawning the own unit.
        /// </summary>
        public int MyPositionIndex = 0;
        private UnitPosition unitPosition = new UnitPosition();
        /// <summary>
        /// The unit this client controls. It is set by SpawnMyUnit, SetupReconnectPlayer,
        /// SwitchPlayerUnit and ContinueRPC, and many calls here assume it is not null once the
        /// battle has started.
        /// </summary>
        public Actor MyActor = null;
        public Transform Friends = null;
        public Transform Enemies = null;
        [HideInInspector] public Animator BackgroundAnimator = null;
        public BackgroundGenerator BackgroundGenerator = null;
        public UserAttackInput AttackInput = null;
        public UserMovementEditorInput EditorMovementInput = null;
        public UserMovementMobileInput MobileMovementInput = null;
        public StageGimmickManager stageGimmickManager;
        public Sprite DefaultShadow = null;
        /// <summary>
        /// Mid-boss depth slots already taken. SpawnMidBoss(int) picks the lowest of 0 and 1 that
        /// is free, otherwise 2.
        /// </summary>
        public List<int> MidBossPositionIndexes = new List<int>();

        /// <summary>
        /// Number of party members. A value of 1 makes WaitingForOtherPlayerPhase and
        /// SearchDisconnectUser return at once.
        /// </summary>
        public int PlayerCount = 0;

        /// <summary>
        /// True while the fight is live. WaveClear ignores calls while it is false, and
        /// QuickChatBalloon only sends while it is true.
        /// </summary>
        public bool InBattle = false;
        public bool IsBattleStarted = false;
        /// <summary>
        /// Set on clear, time-up or retire. Once set, disconnect and pause handlers stop treating
        /// connection loss as a reason to reload.
        /// </summary>
        public bool IsBattleEnd = false;
        /// <summary>
        /// While true during battle, Update keeps certain physics layers from colliding, and
        /// master-side checks refuse to release the room wait status.
        /// </summary>
        public bool InUlt = false;
        /// <summary>
        /// Guards LoseRPC so the continue popup opens once per defeat. ContinueRPC clears it.
        /// </summary>
        public bool InLose = false;
        public bool IsCombo = false;
        /// <summary>
        /// Time.time of the last accepted WaveClear, so a second call in the same frame is ignored.
        /// </summary>
        private float clearTime = 0;
        public int UltCasterViewID = 0;

        public LobbyString lobbyStr = new LobbyString();
        
        /// <summary>
        /// Set by Connect when rejoining a running multiplayer battle. It switches Start to the
        /// resync branch and makes many RPCs skip effects and waits.
        /// </summary>
        public bool IsReconnecting = false;
        /// <summary>
        /// Cleared by ReconnectRPC(true). Start spins on it after asking the master to accept the
        /// rejoin.
        /// </summary>
        private bool isSynchronizing = false;
        /// <summary>
        /// Set by RetireCoroutine before its server query, so a second retire, a game over, or a
        /// disconnect callback does not run the end sequence again.
        /// </summary>
        private bool InOver = false;
        /// <summary>
        /// Set while a time-over is pending. A client that becomes master re-runs TimeOver, so a
        /// time-over started by a master that dropped still completes.
        /// </summary>
        private bool InTimeOver = false;
        /// <summary>
        /// Set from WaveClear until WaveClearRPC or BattleClearRPC runs. A new master re-runs
        /// WaveClear when it is still set.
        /// </summary>
        private bool InWaveClear = false;

        /// <summary>
        /// Reconnect handshake flag. Start sets it, and SetReconnectUnitDeathCountAndMaxHeartRPC
        /// clears it when the master's game data arrives.
        /// </summary>
        private bool wait = false;
        /// <summary>
        /// Set by WaveStart when a rejoining client hits a wave change. CheckRoomStatus then
        /// repositions MyActor and restarts its AI once.
        /// </summary>
        private bool setPosition = false;
        /// <summary>
        /// Latch so Update starts PhotonFailedConnect at most once after the device loses
        /// connectivity.
        /// </summary>
        private bool isDisconnected = false;
        /// <summary>
        /// Deaths per party slot 1-4. These are sent as members[0..3][die] in result queries and
        /// shared with rejoining players.
        /// </summary>
        private Dictionary<int, int> unitDeathCount = new Dictionary<int, int>();
        /// <summary>
        /// Photon view IDs of units already counted as dead, so one death reported by several
        /// senders is handled once.
        /// </summary>
        private List<int> DeathPlayerUnitViewID = new List<int>();
        /// <summary>
        /// Account IDs of party members currently disconnected. It affects master return, continue
        /// permission, NPC control of their units and the loading UI.
        /// </summary>
        public List<long> DisconnectUser = new List<long>();
        public List<ResultUnitParam> ResultUnitParamList = new List<ResultUnitParam>();
        /// <summary>
        /// Last reported connection type for each user. TransferMaster uses it to hand the master
        /// role to a player on a local area network.
        /// </summary>
        private Dictionary<long, NetworkReachability> userNetWorkReachability = new Dictionary<long, NetworkReachability>();
        public Dictionary<string, string> ResultQueryParams = new Dictionary<string, string>();
        /// <summary>
        /// Members who left before spawning. While the master waits for units, it spawns a unit for
        /// each entry.
        /// </summary>
        private List<DisconnectedUserData> disconnectedUsers = new List<DisconnectedUserData>();

        /// <summary>
        /// 1-based wave number used to index Wave.Waves. On the master WaveClear advances it, and
        /// other clients receive it through WaveClearRPC or SyncCurrentWaveRPC.
        /// </summary>
        public short CurrentWave = 1;
        /// <summary>
        /// True once the wave number reaches the wave count. Example: with 3 waves, wave 3 is final
        /// and wave 2 is not.
        /// </summary>
        public bool IsFinalWave
        {
            get { return (Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count <= CurrentWave); }
        }

        /// <summary>
        /// Hearts used since the last continue. PlayerDeadRPC triggers defeat once this exceeds
        /// HeartMax, and ContinueRPC resets it to 0.
        /// </summary>
        public int DeathCount = 0;
        /// <summary>
        /// Deaths and continues over the whole battle. The master broadcasts them, and ContinuePop
        /// compares the continue total with ContinueMaxCount.
        /// </summary>
        public int TotalDeathCount = 0;
        public int TotalContinueCount = 0;
        public bool IsRareEnemyKilled = false;
        public int MyMaxDamage = 0;

        /// <summary>
        /// Unit and voice cue for the result screen, left at -1 until a clear or raid time-up RPC
        /// supplies them.
        /// </summary>
        public int ResultVoiceSpeakerUnitID = -1;
        public int ResultVoiceCueName = -1;

        /// <summary>
        /// Time.time of the last charged-button input. OnAutoBattle waits until one second after
        /// this before handing MyActor to its AI.
        /// </summary>
        public float LastControlTime { get; private set; }
        /// <summary>
        /// Heart budget. It starts at the saved PlayerNum and is capped by the quest's heart_limit
        /// for multi, dimension, raid and event quests.
        /// </summary>
        public int HeartMax;
        /// <summary>
        /// Continue limit from quest master data. -1 (battle step quests) means unlimited.
        /// </summary>
        public int ContinueMaxCount;
        /// <summary>
        /// When true, PhotonFailedConnect leaves asset bundle loading running.
        /// </summary>
        public bool IsResultAssetLoading;
        /// <summary>
        /// True while JoinRoomCoroutine is creating a room. Connection failures during that time
        /// restart the room creation instead of reloading the battle.
        /// </summary>
        public bool joinRoom = false;

        public int LastHealWeaponSkillTime = 0;
        public int TottaleTurretCount = 0;
        #endregion

        #region Battle OutLinks

        public GameObject TutorialManagerPre = null;
        public GameObject TutorialGuidePopup = null;

        public CanvasGroup ActionButtons = null;
        public CanvasGroup ActionButtonCanvasGroup = null;
        public CanvasGroup SpecialActionButtonCanvasGroup = null;
        public CanvasGroup JobActionButtonCanvasGroup = null;
        public CanvasGroup UltButtonCanvasGroup = null;

        public Button AttackButton = null;
        public Transform SpecialAttackButtonTrans = null;
        public GameObject JobSkillButton = null;
        public GameObject JobSkillButtonClone = null;
        public GameObject UltButton = null;
        public GameObject UltButtonClone = null;
        public GameObject BossBreakGauge = null;
        public GameObject BossBreakGaugeClone = null;

        #endregion

        #region BattleManager Variables

        /// <summary>
        /// Indexes into the battle BGM table. Master data stores 1-based IDs, so a non-zero ID is
        /// reduced by 1 and 0 selects a default index.
        /// </summary>
        private int bossBGM = 0;
        private int battleBGM = 0;

        #endregion
        #region BattleManager Resutlt

        public bool CheaterDetected = false;


        #endregion
        #region For Killed Notify

        /// <summary>
        /// Account ID of player1 at battle start. ReturnMaster hands the master role back to this
        /// user after a temporary transfer.
        /// </summary>
        long startMasterClient = 0;

        #endregion

        #region Methods

        /// <summary>
        /// Records input time only while the controlled unit is charging. Taps without a charge
        /// leave LastControlTime unchanged.
        /// </summary>
        public void SetLastControlTime()
        {
            if (MyActor == null)
            {
                return;
            }

            if (MyActor.IsChargingButton)
            {
                LastControlTime = Time.time;
            }
        }

        /// <summary>
        /// Resets per-battle counters and reloads quest and return-battle data. Start calls it
        /// after the room check and before any branch reads CurrentQuestData.
        /// </summary>
        private void Initialize()
        {
            // Unit Like
            CurrentWave = 1;
            DeathCount = 0;
            TotalDeathCount = 0;
            TotalContinueCount = 0;
            MyMaxDamage = 0;
            InTimeOver = false;
            joinRoom = false;

            // Battle DataManager
            CurrentQuestData = Singleton<GameDataManager>.Instance.GetQuestData();
            // Per-second and wave-start snapshots of a saved solo battle. They restore death
            // counts, elapsed time and the wave number when resuming.
            ReturnSoloBattleEverySecondData = Singleton<ReturnSoloBattleManager>.Instance.GetReturnSoloBattleEverySecondData();
            ReturnSoloBattleWaveStartData = Singleton<ReturnSoloBattleManager>.Instance.GetReturnSoloBattleWaveStartData();

            // Dungeon
            stageGimmickManager = new StageGimmickManager();
        }

        /// <summary>
        /// Drops scene references and clears collections before the singleton base teardown.
        /// Anything still running after destruction then sees null fields rather than destroyed
        /// scene objects.
        /// </summary>
        protected override void OnDestroy()
        {
            CurrentQuestData = null;
            ReturnSoloBattleData = null;
            ReturnSoloBattleEverySecondData = null;
            ReturnSoloBattleWaveStartData = null;

            MyActor = null;
            Friends = null;
            Enemies = null;
            BackgroundAnimator = null;
            BackgroundGenerator = null;
            AttackInput = null;
            EditorMovementInput = null;
            MobileMovementInput = null;

            unitPosition = null;

            lobbyStr = null;

            TutorialManagerPre = null;
            TutorialGuidePopup = null;

            ActionButtons = null;
            ActionButtonCanvasGroup = null;
            SpecialActionButtonCanvasGroup = null;
            JobActionButtonCanvasGroup = null;
            UltButtonCanvasGroup = null;

            AttackButton = null;
            SpecialAttackButtonTrans = null;
            JobSkillButton = null;
            JobSkillButtonClone = null;
            UltButton = null;
            UltButtonClone = null;
            BossBreakGauge = null;
            BossBreakGaugeClone = null;

            ResultUnitParamList.Clear();
            userNetWorkReachability.Clear();
            disconnectedUsers.Clear();
            stageGimmickManager = null;
            base.OnDestroy();
        }


        /// <summary>
        /// Photon callback. Pausing the message queue holds incoming RPCs and instantiations until
        /// Start has loaded battle data and turns the queue back on.
        /// </summary>
        private void OnJoinedRoom()
        {
            // Photon PhotonNetwork.isMessageQueueRunning
            PhotonNetwork.isMessageQueueRunning = false;
        }

        /// <summary>
        /// Photon callback for a lost connection. It restarts room creation during a solo rejoin,
        /// ignores the loss once the battle is over or offline, and otherwise stops every coroutine
        /// here and shows the reload flow.
        /// </summary>
        private void OnConnectionFail(DisconnectCause cause)
        {
            // 解散投票中に通信切断したらルームを作り直す
            if (InOver && joinRoom)
            {
                PhotonNetwork.Disconnect();
                joinRoom = false;
                // Stopping by name works because SolobattleJoinRoom starts this coroutine by name.
                StopCoroutine("JoinRoomCoroutine");
                Singleton<BattleUIController>.Instance.ReConnectJoinRoom();
                return;
            }

            if (InOver || IsBattleEnd || PhotonNetwork.offlineMode || IsSoloBattle)
            {
                return;
            }

            // Stops Start, WaveStart and result coroutines so nothing keeps spawning or syncing on
            // a dead connection.
            StopAllCoroutines();

            StartCoroutine("PhotonFailedConnect");

        }

        /// <summary>
        /// Same handling as OnConnectionFail, for a failure to connect to Photon at all.
        /// </summary>
        private void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            // 解散投票中に通信切断したらルームを作り直す
            if (InOver && joinRoom)
            {
                PhotonNetwork.Disconnect();
                joinRoom = false;
                StopCoroutine("JoinRoomCoroutine");
                Singleton<BattleUIController>.Instance.ReConnectJoinRoom();
                return;
            }

            if (InOver || IsBattleEnd || PhotonNetwork.offlineMode || IsSoloBattle)
            {
                return;
            }

            StopAllCoroutines();

            StartCoroutine("PhotonFailedConnect");
        }

        /// <summary>
        /// Main battle sequence, run as a coroutine by Unity. It prepares data, restores or
        /// rejoins, connects, loads assets, picks limits and music, then either resyncs a rejoining
        /// client and exits, or spawns units, plays the wave or boss intro and starts the timer.
        /// </summary>
        private IEnumerator Start()
        {
            // A null UI root or the gacha item scene stops the battle here, before any data is
            // touched.
            if (BattleUI == null || IsGachaItemScene) yield break;
            BattleUI.SetActive(false);

            // Read before Initialize so the next check can tell a multiplayer return-battle record
            // (PlayerNum above 0) from a solo one.
            ReturnSoloBattleData = Singleton<ReturnSoloBattleManager>.Instance.GetReturnSoloBattleData();

            // インスタンスの破棄
            if (!PhotonNetwork.inRoom && ReturnSoloBattleData != null && 0 < ReturnSoloBattleData.PlayerNum)
            {
                // The saved record says multiplayer but this client is not in a room, so the
                // battle cannot be rebuilt; it returns to the title instead.
                StopAllCoroutines();
                Singleton<BattleEffectManager>.Instance.MakeForcedBackTitle();
                yield break;
            }

            // Must run before anything below reads CurrentQuestData or the return-battle
            // snapshots.
            Initialize();

            //インスタンスの値を補完
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
            {
                // Tutorial battles skip the return-battle logic entirely and run offline as solo.
                IsSoloBattle = true;
            }
            else if (ReturnSoloBattleData.PlayerNum == 0)
            {
                // AUTO判定 フレンド以外がAUTO判定
                if (!IsTrainingMode && 0 < CurrentQuestData.autoBattle)
                {
                    // Auto mode is restored from the saved preference, but only for quests that
                    // allow auto and not in training.
                    IsAutoMode = (PlayerPrefs.GetInt("AutoBtnFlag", 0) == 1) ? true : false;
                    Singleton<BattleUIController>.Instance.SetActiveAutoBattleButton(true);
                }
                else
                {
                    Singleton<BattleUIController>.Instance.SetActiveAutoBattleButton(false);
                }

                IsSoloBattle = true;

                // Tells ReturnSoloBattleManager a solo battle is starting, so it can track data
                // for a later resume.
                Singleton<ReturnSoloBattleManager>.Instance.StartSoloBattle();

                // A previous scene of 0, title or loading means the app was relaunched into
                // battle, so the saved IsReturnBattle flag decides whether this is a resume.
                if ((int)Singleton<GameSceneManager>.Instance.preSceneName == 0 ||
                Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Title ||
                Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Loading)
                {
                    // Only this path sets IsReturnSoloBattle, which drives the server return query
                    // below and the death-state restore after spawning.
                    IsReturnSoloBattle = ReturnSoloBattleData.IsReturnBattle;
                }
            }
            else
            {
                // Multiplayer battles register the room name so ReturnMultiBattleManager can
                // rejoin it after a drop.
                PhotonSingleton<ReturnMultiBattleManager>.Instance.RegisterRoomName();
            }

            // Starts the heart budget from the saved player number, before quest limits may lower
            // it.
            HeartMax = ReturnSoloBattleData.PlayerNum;

            // Battle復帰のクエリーは Connectモードだと持ってこれないので別で持ってくる
            if (IsReturnSoloBattle)
            {
                // Server return queries run behind a small loading window that is removed once
                // both branches succeed.
                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                Dictionary<string, string> queryParams = new Dictionary<string, string>();
                string url = string.Empty;
                bool isError = false;
                bool isRaidEnd = false;

                // Single-player quests (single_multi 0, not flagged multi) use per-type return
                // endpoints. The else branch rebuilds the guest-start query used by multiplayer
                // quests.
                if (!ReturnSoloBattleData.IsMultiQuest && CurrentQuestData.single_multi == 0)
                {

                    // 難易度
                    if (CurrentQuestData.questType == (int)GameDataManager.QuestType.QUEST)
                    {
                        // Story quests resume by zone ID.
                        url = "api/quest/story/return";
                        queryParams.Add("zid", CurrentQuestData.zoneId.ToString());
                    }
                    else if (CurrentQuestData.questType == (int)GameDataManager.QuestType.BATTLESTEP)
                    {
                        // Battle step quests resume by difficulty and step ID.
                        url = "api/step/battle/return";
                        queryParams.Add("dif", CurrentQuestData.difficulty.ToString());
                        queryParams.Add("sid", CurrentQuestData.questId.ToString());
                    }
                    else if (CurrentQuestData.questType == (int)GameDataManager.QuestType.EVENTMULTIQUEST && CurrentQuestData.eventType == 5)
                    {
                        // QuestIDとDifficultyはマルチと同じ方法
                        queryParams.Add("qid", CurrentQuestData.difficulty.ToString());
                        // Event multi quests with eventType 5 resume through the event guest-start
                        // endpoint, with shard and room IDs like a multiplayer join.
                        queryParams.Add("eid", CurrentQuestData.questId.ToString());
                        queryParams.Add("sid", CurrentQuestData.shardIndex.ToString());
                        queryParams.Add("rid", CurrentQuestData.roomId.ToString());

                        url = "api/quest/event/multi/guest/start";
                    }
                    else if (CurrentQuestData.questType == (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST)
                    {
                        // Solo experience quests resume by quest ID under the "zid" key.
                        url = "api/quest/experience/return";
                        queryParams.Add("zid", CurrentQuestData.questId.ToString());
                    }

                    // An empty URL means the quest type has no resume endpoint, so the player gets
                    // the battle return error popup.
                    if (url == string.Empty)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                        yield break;
                    }

                    // The three effect parameters are always sent as 0 on resume.
                    queryParams.Add("effect1", "0");
                    queryParams.Add("effect2", "0");
                    queryParams.Add("effect3", "0");

                    // Waits for the server reply. The callback splits failures into a "RaidEnd"
                    // error and any other error; both end the resume with the same error popup.
                    yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(url, queryParams, true,
                        (NetworkManager.NetworkResponse res) =>
                        {
                            if (res.Error != null)
                            {
                                if (res.Error != "RaidEnd")
                                {
                                    isError = true;
                                }
                                else
                                {
                                    isRaidEnd = true;
                                }
                            }
                        }));

                    // On failure Start stops here, leaving the loading window and error popup to
                    // the UI.
                    if (isError)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                        yield break;
                    }

                    if (isRaidEnd)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                        yield break;
                    }
                }
                else
                {
                // Startと同じ
                if (CurrentQuestData.questType == (int)GameDataManager.QuestType.EVENTMULTIQUEST)
                    {
                        // eventType 2000 sends questId as qid and difficulty as eid. Other event
                        // types swap the two.
                        if (CurrentQuestData.eventType == 2000)
                        {
                            queryParams.Add("qid", CurrentQuestData.questId.ToString());
                            queryParams.Add("eid", CurrentQuestData.difficulty.ToString());
                        }
                        else if (CurrentQuestData.eventType == 1000)
                        {
                            queryParams.Add("qid", CurrentQuestData.difficulty.ToString());
                            queryParams.Add("eid", CurrentQuestData.questId.ToString());
                        }
                        else
                        {
                            queryParams.Add("qid", CurrentQuestData.difficulty.ToString());
                            queryParams.Add("eid", CurrentQuestData.questId.ToString());
                        }
                    }

                    // Shard, room and zeroed effect parameters are shared by every multiplayer
                    // guest-start request.
                    queryParams.Add("sid", CurrentQuestData.shardIndex.ToString());
                    queryParams.Add("rid", CurrentQuestData.roomId.ToString());
                    queryParams.Add("effect1", "0");
                    queryParams.Add("effect2", "0");
                    queryParams.Add("effect3", "0");

                    // Plain multi quests use the multi guest-start endpoint. eventType 2000 uses
                    // the guild dimension endpoint, and eventType 1000 uses the raid endpoint.
                    if (CurrentQuestData.questType == (int)GameDataManager.QuestType.MULTIQUEST)
                    {
                        url = "api/quest/multi/guest/start";
                    }
                    else if (CurrentQuestData.eventType == 2000)
                    {
                        url = "api/guild/dimension/quest/guest/start";

                        //　Mypage時から解散期間中になっていた場合
                        if (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData[CurrentQuestData.difficulty].season_index != CurrentQuestData.seasonIndex ||
                            Singleton<GameDataManager>.Instance.guildRaidData.dimensionData[CurrentQuestData.difficulty].quarter_index != CurrentQuestData.quarterIndex)
                        {
                            // When the stored season or quarter for this difficulty no longer
                            // matches the quest's, the battle period has changed, so the client
                            // leaves Photon and shows the error.
                            PhotonNetwork.Disconnect();
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                            yield break;
                        }
                    }
                    else
                    {
                        // eventType 1000 rejoins through the raid guest-start endpoint; any other
                        // event type uses the event multi one.
                        url = (CurrentQuestData.eventType == 1000) ? "api/quest/event/raid/guest/start" : "api/quest/event/multi/guest/start";
                    }
                   
                    // Same reply handling as the single-player branch, except failures also
                    // disconnect from Photon because a room join was in progress.
                    yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(url, queryParams, true,
                        (NetworkManager.NetworkResponse res) =>
                        {
                            if (res.Error != null)
                            {
                                if (res.Error != "RaidEnd")
                                {
                                    isError = true;
                                }
                                else
                                {
                                    isRaidEnd = true;
                                }
                            }
                        }));

                    if (isError)
                    {
                        PhotonNetwork.Disconnect();
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                        yield break;
                    }

                    if (isRaidEnd)
                    {
                        PhotonNetwork.Disconnect();
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                        yield break;
                    }

                    // Restores the hearts already used from the per-second snapshot, so the defeat
                    // threshold stays where it was.
                    DeathCount = ReturnSoloBattleEverySecondData.DeathCount;
                }

                // Both resume branches reach here only on success.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }

            // ソロの場合は切断
            if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle() &&
                CurrentQuestData.questType != 99 &&
                IsSoloBattle &&
                CurrentQuestData.questType != 1 &&
                CurrentQuestData.questType != 2 &&
                CurrentQuestData.questType != 99 &&
                CurrentQuestData.questType != (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST)
            {

                // Solo quests outside the listed types disconnect from Photon, so Connect can
                // start offline mode for them.
                PhotonNetwork.Disconnect();
            }

            // 今のところ返還初回しかmenuObjが出ない
            if (!Singleton<GameUIManager>.Instance.Canvas.GetActive())
            {
                // When the global canvas is hidden, it is shown with the header and footer set to
                // empty states so the loading window has a canvas to draw on.
                Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
                Singleton<GameSceneManager>.Instance.PlayIOAnim(false);
                SingletonMonoBehaviour<FooderController>.Instance.anim.Play("GlobalMenuEmpty");
                SingletonMonoBehaviour<HeaderController>.Instance.anim.Play("HeaderEmpty");
            }
            // Overlay mode during loading; it switches to camera space when the battle UI appears.
            Singleton<GameUIManager>.Instance.Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeMidlleLoadingWindow();
            // チュートリアルの場合は特別な初期化が必要
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
            {
                // Tutorial battles build their own quest data. Start stops when that data fails to
                // load.
                Singleton<BattleTutorialManager>.Instance.SetupTutorialBattle();
                yield return StartCoroutine(Singleton<BattleTutorialManager>.Instance.SetTutorialQuestData());

                if (Singleton<BattleTutorialManager>.Instance.IsFailedGetTutorial1Data)
                {
                    yield break;
                }

                // The tutorial setup replaced the quest data, so it is read again.
                CurrentQuestData = Singleton<GameDataManager>.Instance.GetQuestData();
            }

            // Waits for any scene transition to finish before connecting.
            while (Singleton<GameSceneManager>.Instance.isChanging)
            {
                yield return null;
            }

            // Connect runs alongside Start. For solo it requests offline mode, and for a rejoin it
            // sets IsReconnecting and asks ReturnMultiBattleManager to return.
            StartCoroutine(Connect());
            if (!PhotonNetwork.offlineMode)
            {
                // An online client that is not connected or not in a room cannot join the battle,
                // so it is sent back to the title.
                if (PhotonNetwork.connectionState != ConnectionState.Connected || !PhotonNetwork.inRoom)
                {
                    Singleton<BattleEffectManager>.Instance.MakeForcedBackTitle();
                    yield break;
                }
            }

            // Blocks until Photon reports a room. In offline mode this waits for the offline room.
            while (!PhotonNetwork.inRoom)
            {
                yield return null;
            }
            // チュートリアルの場合は特別な初期化が必要
            Singleton<GameUIManager>.Instance.DeleteSceneFadeObj();

            // Tutorial battles create their tutorial manager and wait until the adventure data for
            // the tutorial is prepared.
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
            {
                Instantiate(TutorialManagerPre);
                Singleton<AdventureController>.Instance.ctrlData.isTutoBattle = true;
                Singleton<TutorialController>.Instance.Init();
                while (!Singleton<AdventureController>.Instance.ctrlData.isPreparationLoad)
                {
                    yield return null;
                }
            }

            // Before a first join in multiplayer, builds a loading row for each other party
            // member. Empty slots and this user are skipped, and members already known to be
            // disconnected are flagged.
            if (!IsReconnecting && !IsSoloBattle && null != CurrentQuestData)
            {
                long[] user = {
                    CurrentQuestData.player1,
                    CurrentQuestData.player2,
                    CurrentQuestData.player3,
                    CurrentQuestData.player4
                };

                // Index i is the 0-based party slot, used for both the player name and the colour.
                for (int i = 0; i < user.Length; i++)
                {
                    if (user[i] == 0)
                        continue;

                    if (user[i] == Singleton<GameDataManager>.Instance.userData.Id)
                        continue;

                    LoadingMediumController.BattlePlayerLoad load = new LoadingMediumController.BattlePlayerLoad();
                    load.UserName = PhotonSingleton<BattleSyncDataManager>.Instance.GetPlayerName(i);
                    load.PlayerColor = Singleton<BattleUIController>.Instance.GetLoadUserColor(i);
                    load.Loading = 0;
                    load.isDisconnect = (DisconnectUser.Contains(user[i])) ? true : false;

                    Singleton<GameUIManager>.Instance.ctrlLoading.CreateLoadingUserUI(user[i], load);
                }
            }

            // 再接続でないなら　ロード処理
            Application.targetFrameRate = 90;
            // Loading runs at 90 fps and drops to 30 afterwards. started feeds the load-time log.
            float started = Time.time;
            // Starts the master data load; IsLoaded and IsLoadRate are polled below.
            Singleton<BattleMasterDataManager>.Instance.Load();
            Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingMediumPopupView(Singleton<BattleMasterDataManager>.Instance.IsLoadRate);
            float loadtime = 0;
            if (!IsReconnecting)
            {
                // Resumes the message queue paused in OnJoinedRoom. A rejoin resumes it later,
                // after the load.
                PhotonNetwork.isMessageQueueRunning = true;
                // Marks the room as MasterWait so joins and leaves are not acted on while loading.
                SetRoomStatusWait(true);

                if (!IsSoloBattle)
                {
                    // Remembers player1 as the original master for ReturnMaster.
                    startMasterClient = CurrentQuestData.player1;
                    // Buffered so players joining later still learn this client's connection type
                    // for TransferMaster.
                    photonView.RPC("SetUserNetworkReachabilityRPC", PhotonTargets.AllBuffered, Singleton<GameDataManager>.Instance.userData.Id, (int)Application.internetReachability);
                }
            }
            // Updates the loading bar every frame until master data has loaded.
            while (!Singleton<BattleMasterDataManager>.Instance.IsLoaded)
            {
                //鮨 データロード
                yield return null;
                Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingMediumPopupView(Singleton<BattleMasterDataManager>.Instance.IsLoadRate);

                loadtime += Time.deltaTime;
                // In multiplayer, progress is broadcast to the others about every 3 seconds so
                // their loading rows move.
                if (3f < loadtime && !IsSoloBattle && !IsReconnecting)
                {
                    loadtime = 0;
                    photonView.RPC("SituationDownLoad", PhotonTargets.Others, Singleton<GameDataManager>.Instance.userData.Id, Singleton<BattleMasterDataManager>.Instance.IsLoadRate);
                }
            }

            Debug.Log("バトルロード終了 : " + (Time.time - started));

            // Marks party members missing from the room as disconnected before spawning.
            SearchDisconnectUser();

            // ロード終了を通知
            if (!IsSoloBattle && !IsReconnecting)
            {
                // One last progress update so others see this client's final load rate.
                photonView.RPC("SituationDownLoad", PhotonTargets.Others, Singleton<GameDataManager>.Instance.userData.Id, Singleton<BattleMasterDataManager>.Instance.IsLoadRate);
            }

            Application.targetFrameRate = 30;

            // Maps
            BackgroundGenerator.Generate();

            // Max Continue Count
            if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
            {
                // Continue limits come from the master table for the quest type. Raid and event
                // multi tables are keyed by questId then difficulty, dimension and others by
                // difficulty then questId.
                switch (CurrentQuestData.questType)
                {
                    case (int)GameDataManager.QuestType.QUEST:
                        ContinueMaxCount = CacheManager.ZoneMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].continue_limit;
                        break;
                    case (int)GameDataManager.QuestType.BATTLESTEP:
                        // -1 marks battle step quests as having unlimited continues; ContinuePop
                        // skips the limit check for -1.
                        ContinueMaxCount = -1;
                        break;
                    case (int)GameDataManager.QuestType.MULTIQUEST:
                        ContinueMaxCount = CacheManager.MultiQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].continue_limit;
                        break;
                    case (int)GameDataManager.QuestType.EVENTMULTIQUEST:
                        if (CurrentQuestData.eventType == 2000)
                        {
                            ContinueMaxCount = CacheManager.DimensionQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].continue_limit;
                        }
                        else if (CurrentQuestData.eventType == 1000)
                        {
                            ContinueMaxCount = CacheManager.RaidQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].continue_limit;
                        }
                        else
                        {
                            ContinueMaxCount = CacheManager.EventMultiQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].continue_limit;

                        }
                        break;
                    case (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                        ContinueMaxCount = CacheManager.ExperienceZoneMasterData[CurrentQuestData.questId.ToString()].continue_limit;
                        break;
                    default:
                        break;
                }
            }

            // Music choice. The first tutorial battle and training use battle BGM index 5.
            // Otherwise a non-zero master ID minus 1 is used, and 0 falls back to 5 for battle and
            // 6 for boss (7 for event types 2000 and 1000). Example: boss_bgm_id 3 gives index 2.
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1() || IsTrainingMode)
            {
                battleBGM = 5;
            }
            else
            {
                switch (CurrentQuestData.questType)
                {
                    case (int)GameDataManager.QuestType.QUEST:
                        bossBGM = (CacheManager.ZoneMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id != 0) ?
                            CacheManager.ZoneMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id - 1 : 6;
                        battleBGM = (CacheManager.ZoneMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id != 0) ?
                            CacheManager.ZoneMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id - 1 : 5;
                        break;
                    case (int)GameDataManager.QuestType.BATTLESTEP:
                        bossBGM = (CacheManager.BattleStepDifficultyMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id != 0) ?
                            CacheManager.BattleStepDifficultyMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id - 1 : 6;
                        battleBGM = (CacheManager.BattleStepDifficultyMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id != 0) ?
                            CacheManager.BattleStepDifficultyMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id - 1 : 5;
                        break;
                    case (int)GameDataManager.QuestType.MULTIQUEST:
                        bossBGM = (CacheManager.MultiQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id != 0) ?
                            CacheManager.MultiQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id - 1 : 6;
                        battleBGM = (CacheManager.MultiQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id != 0) ?
                            CacheManager.MultiQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id - 1 : 5;

                        // Caps the heart budget at the quest's heart_limit. Example: a saved
                        // PlayerNum of 4 with heart_limit 3 gives HeartMax 3.
                        if (HeartMax > CacheManager.MultiQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].heart_limit)
                        {
                            HeartMax = CacheManager.MultiQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].heart_limit;
                        }
                        break;
                    case (int)GameDataManager.QuestType.EVENTMULTIQUEST:
                        if (CurrentQuestData.eventType == 2000)
                        {
                            bossBGM = (CacheManager.DimensionQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id != 0) ?
                            CacheManager.DimensionQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].boss_bgm_id - 1 : 7;
                            battleBGM = (CacheManager.DimensionQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id != 0) ?
                                CacheManager.DimensionQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].battle_bgm_id - 1 : 5;

                            if (HeartMax > CacheManager.DimensionQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].heart_limit)
                            {
                                HeartMax = CacheManager.DimensionQuestMasterData[CurrentQuestData.difficulty.ToString()][CurrentQuestData.questId.ToString()].heart_limit;
                            }
                        }
                        else if (CurrentQuestData.eventType == 1000)
                        {
                            bossBGM = CacheManager.RaidQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].boss_bgm_id != 0 ?
                            CacheManager.RaidQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].boss_bgm_id - 1 : 7;
                            battleBGM = CacheManager.RaidQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].battle_bgm_id != 0 ?
                                CacheManager.RaidQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].battle_bgm_id - 1 : 5;

                            if (HeartMax > CacheManager.RaidQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].heart_limit)
                            {
                                HeartMax = CacheManager.RaidQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].heart_limit;
                            }
                        }
                        else
                        {
                            bossBGM = (CacheManager.EventMultiQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].boss_bgm_id != 0) ?
                                CacheManager.EventMultiQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].boss_bgm_id - 1 : 6;
                            battleBGM = (CacheManager.EventMultiQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].battle_bgm_id != 0) ?
                                CacheManager.EventMultiQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].battle_bgm_id - 1 : 5;

                            if (HeartMax > CacheManager.EventMultiQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].heart_limit)
                            {
                                HeartMax = CacheManager.EventMultiQuestMasterData[CurrentQuestData.questId.ToString()][CurrentQuestData.difficulty.ToString()].heart_limit;
                            }
                        }

                        break;
                    case (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                        bossBGM = (CacheManager.ExperienceZoneMasterData[CurrentQuestData.questId.ToString()].boss_bgm_id != 0) ?
                           CacheManager.ExperienceZoneMasterData[CurrentQuestData.questId.ToString()].boss_bgm_id - 1 : 6;
                        battleBGM = (CacheManager.ExperienceZoneMasterData[CurrentQuestData.questId.ToString()].battle_bgm_id != 0) ?
                            CacheManager.ExperienceZoneMasterData[CurrentQuestData.questId.ToString()].battle_bgm_id - 1 : 5;
                        break;
                    default:
                        break;
                }
            }

            // 再接続ならプレイヤーの取得開始
            if (IsReconnecting)
            {
                // Rejoin branch. A short wait lets the room state settle before the message queue
                // resumes and queued RPCs arrive.
                yield return new WaitForSeconds(0.1f);
                PhotonNetwork.isMessageQueueRunning = true;

                // Abandons the rejoin when the room is already waiting, in result or finished.
                if (!CheckCanReturn())
                {
                    yield break;
                }

                // 全ての味方ユニットが生成されるのを待つ
                yield return StartCoroutine(WaitingForAllUserUnitSpawn());

                // Set before asking the master so ReconnectRPC(true) has a flag to clear.
                isSynchronizing = true;
                // Waits while the master keeps the room at MasterWait. The request only goes out
                // once the room is in play.
                yield return StartCoroutine("CheckRoomStatus");
                Singleton<BattleUIController>.Instance.CloseContinuPop();
                // Asks the master to hand back this user's unit and send counters. The reply is
                // ReconnectRPC, and only accepting clears isSynchronizing.
                photonView.RPC("CheckReconnectRPC", PhotonNetwork.masterClient, Singleton<UserDataController>.Instance.Id, PhotonNetwork.player);

                // Unit ownership transfer and state sync happen while this loop waits.
                while (isSynchronizing)
                {
                    //　全てのユニットの再生成処理
                    yield return null;
                }

                // A further second lets ownership changes land before MyActor is looked up.
                yield return new WaitForSeconds(1f);

                // 解散状態になってたら
                if (InOver)
                {
                    // A retire that happened during the handshake ends the branch here.
                    yield break;
                }

                // ゲーム上の攻撃対象が生成する前に再接続中断した場合の処理
                SetupReconnectPlayer();
                // No unit was found for this user, so the client cannot play and returns to the
                // title.
                if (MyActor == null)
                {
                    Singleton<BattleEffectManager>.Instance.MakeForcedBackTitle();
                    yield break;
                }

                // Registers the recovered unit as this client's player with the sync manager.
                PhotonSingleton<BattleSyncDataManager>.Instance.RegisterPlayer(MyActor);

                // ミニメンを所定の位置に
                unitPosition.SetAllyPositionZ();

                // キャラクター移動後に UIを再設定 移動を使った
                Singleton<BattleUIController>.Instance.SetPartyUnit();

                // プレイヤーユニットを全て再取得出来た状況で メインユニットの設定を行う
                // Bossがいたらアビリティをリセット
                List<Actor> bossActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses();
                // Boss abilities are switched off on rejoin, so a gimmick does not keep running in
                // a half-synced state.
                if (0 < bossActor.Count)
                {
                    for (int i = 0; i < bossActor.Count; i++)
                    {
                        if (bossActor[i] != null)
                        {
                            bossActor[i].BossMonsterAbilityClass.SetActiveAbility(false);
                        }
                    }
                }

                // Short wait, then the room status is checked again before requesting game data.
                yield return new WaitForSeconds(0.1f);

                yield return StartCoroutine("CheckRoomStatus");

                // Cleared when SetReconnectUnitDeathCountAndMaxHeartRPC arrives. The master sends
                // it from ReconnectSyncTimeRPC, which is requested just below.
                wait = true;
                Singleton<BattleUIController>.Instance.ResetCommand();

                // タイム 同期
                photonView.RPC("ReconnectSyncTimeRPC", PhotonNetwork.masterClient, PhotonNetwork.player);
                // Routes the device back button to the battle menu for the rest of the battle.
                Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                    Singleton<BattleUIController>.Instance.BattleMenuObj.SetBackButtonEvent();
                });

                // Holds the UI hidden until death counts and the heart budget have arrived.
                while (wait)
                {
                    //　設定用アイテム受け取り待ち
                    yield return Waits.Wait;
                }

                // The room status is checked a final time before showing the UI, since the battle
                // may have ended during the sync.
                yield return StartCoroutine("CheckRoomStatus");

                if (InOver)
                {
                    yield break;
                }

                // Shows battle UI and switches the global canvas to camera space, matching the
                // first-join path.
                BattleUI.SetActive(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<GameUIManager>.Instance.SetGlobalMenuActive(false);
                Singleton<GameUIManager>.Instance.Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

                // Resets the original master and rebroadcasts this client's connection type after
                // rejoining.
                startMasterClient = CurrentQuestData.player1;
                photonView.RPC("SetUserNetworkReachabilityRPC", PhotonTargets.AllBuffered, Singleton<GameDataManager>.Instance.userData.Id, (int)Application.internetReachability);

                // A dead unit with hearts used is revived without consuming a continue. A living
                // unit stuck idling, running or casting is reset to idle and its charge or cast
                // effect cancelled.
                if (!MyActor.Status.IsAlive && DeathCount != 0)
                {
                    photonView.RPC("ReviveRPC", PhotonTargets.All, MyActor.photonView.viewID, false);
                }
                else if (MyActor.Status.IsAlive)
                {
                    if (MyActor.GetCurrentAnimName() == UnitAnimName.Idle || MyActor.GetCurrentAnimName() == UnitAnimName.Run
                        || MyActor.ActiveCastEffect())
                    {
                        // 画面効果がついたまま円の上を歩く人がいるため 配置変更
                        MyActor.Idle(true);
                        MyActor.CancelChargeOrCastEffect();
                    }
                }

                // Refreshes the heart display with the synced DeathCount.
                Singleton<BattleUIController>.Instance.UpdateHeartObj();

                List<Actor> bosses = PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses();

                // ボスのHPをセットする
                if (bosses.Count != 0)
                {
                    // Shows the first boss's HP bar if a boss is alive.
                    Singleton<BattleUIController>.Instance.BossHPHitActive(bosses[0].photonView.viewID);
                }

                // アルトで接続してたら解除しておく
                if (InUlt)
                {
                    // Ult state from before the drop is cleared, so Update re-enables the
                    // collisions it suspends.
                    InUlt = false;
                }

                // The global canvas is hidden again once the battle UI is live.
                Singleton<GameUIManager>.Instance.Canvas.SetActive(false);

                // 接続を通知
                photonView.RPC("ConnectCallPlayer", PhotonTargets.All, PhotonNetwork.player);
                // Re-selects a target now that enemies have been resynced.
                MyActor.InitChangeTarget();

                // マルチならエングラム化解放
                (MyActor as AllyActor).MatchOtherPlayerEngramNum();
                // Refreshes engram and soul crystal counters after matching the other players'
                // engram count.
                Singleton<BattleUIController>.Instance.UpdateGetEngram();
                Singleton<BattleUIController>.Instance.UpdateGetSoulCrystal();
                // 再接続無効化
                ResetReconnectPhase();
                // Stops any in-air animation state on allies that came through the resync.
                foreach (Actor actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                {
                    actor.AnimationEventController.StopAir();
                }

                // バトル開始
                if (MyActor.Status.IsAlive)
                {
                    MyActor.CancelChargeOrCastEffect();
                    MyActor.gameObject.GetComponent<ActorAnimation>().ResetAiming();
                    MyActor.Idle(true);
                    MyActor.AnimationEventController.EnableGravity();

                    MyActor.Status.ResetLayer();
                }

                // Marks the rejoined client as fully in battle. From here the normal wave and RPC
                // handling applies.
                IsBattleStarted = true;
                InBattle = true;
                IsReconnecting = false;
                setPosition = false;

                // Boss music when the current wave is final and has a boss, otherwise battle
                // music. Both raid and non-raid paths use the same call.
                if (IsFinalWave && Singleton<BattleMasterDataManager>.Instance.Wave.ExistsBoss)
                {
                    if (IsRaidBattle)
                    {
                        Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(bossBGM), 0, 1000);
                    }
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(bossBGM), 0, 1000);
                    }
                }
                else
                {
                    Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(battleBGM));
                }

                // The rejoin branch ends here. Spawning and the intro below are for first joins
                // only.
                yield break;
            }

            // Publishes SpawnReady in the "P" player property for the other clients'
            // WaitingForOtherPlayerPhase.
            SetPlayerPhase(PlayerPhase.SpawnReady);

            // 初回接続の場合
            // 全てのプレイヤーの準備が完了するのを待つ
            yield return StartCoroutine(WaitingForOtherPlayerPhase(PlayerPhase.SpawnReady, PlayerPhase.Spawned));

            // The master's player ID at spawn time. The boss and enemy wait loops below compare
            // against it to detect that this client became master.
            int mcPlayerID = PhotonNetwork.masterClient.ID;

            // Spawns this client's networked unit and binds input and camera to it.
            SpawnMyUnit(MyUnitID);
            // The view ID of the first own unit, used by ContinueRPC to hand control back.
            DefaultMyUnitID = MyActor.photonView.viewID;

            if (PhotonNetwork.isMasterClient)
            {

                // NPC allies and units of members who left during loading are created by the
                // master alone, so each exists once.
                SpawnNPC();

                // 初回接続時に何かしらの理由で接続出来ていない人の分处理を実行
                if (0 < disconnectedUsers.Count)
                {
                    for (int i = 0; i < disconnectedUsers.Count; i++)
                    {
                        SpawnOtherPlayerUnit(disconnectedUsers[i]);
                    }
                }
            }

            // Battleの復帰の際は 死んでいるキャラを先に殺しておく
            if (IsReturnSoloBattle)
            {
                // Resuming a saved solo battle restores counters, per-slot deaths and the
                // rare-enemy flag from the snapshot, then kills allies that were dead when the
                // save was made.
                Singleton<BattleUIController>.Instance.UpdateGetSoulCrystal();
                Singleton<BattleUIController>.Instance.UpdateGetEngram();
                TotalDeathCount = ReturnSoloBattleEverySecondData.TotalDeathCount;
                TotalContinueCount = ReturnSoloBattleEverySecondData.TotalContinueCount;
                ICollection<Actor> Allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();

                // Per-slot deaths for players 1-4 feed the result query's member death fields.
                SetUnitDeathCount(1, ReturnSoloBattleEverySecondData.Player1DeathCount);
                SetUnitDeathCount(2, ReturnSoloBattleEverySecondData.Player2DeathCount);
                SetUnitDeathCount(3, ReturnSoloBattleEverySecondData.Player3DeathCount);
                SetUnitDeathCount(4, ReturnSoloBattleEverySecondData.Player4DeathCount);
                IsRareEnemyKilled = ReturnSoloBattleEverySecondData.IsRareEnemy;

                // DieForce counts as a new death, so both counters are decremented to cancel it.
                foreach (Actor ally in Allys)
                {
                    if (!ally.Status.IsAlive)
                    {
                        ally.DieForce();
                        // Keeps the restored total equal to the snapshot after the forced deaths.
                        TotalDeathCount -= 1;

                        if (ally == MyActor)
                        {
                            // ここまで来たら復活しているので、こちら側でデスカウントをマイナスにしてセットする
                            DeathCount -= 1;
                        }
                    }
                }

                // バトル回数を進める
                CurrentWave = ReturnSoloBattleWaveStartData.LastWave;
            }

            // On the master this spawns the wave's enemies; on other clients it only resets the
            // hit counter.
            BuildWave(CurrentWave);

            // Advances to Spawned and waits for everyone to reach Spawned. With no second phase
            // given, Play also counts as ready.
            SetPlayerPhase(PlayerPhase.Spawned);
            yield return StartCoroutine(WaitingForOtherPlayerPhase(PlayerPhase.Spawned, PlayerPhase.None));

            // ターゲット初期配置
            MyActor.InitChangeTarget();

            // ミニメンを所定の位置に
            unitPosition.SetAllyPositionZ();
            PhotonSingleton<BattleSyncDataManager>.Instance.RegisterPlayer(MyActor);
            
            // Half a second for instantiated units to arrive before checking that every ally
            // exists.
            yield return new WaitForSeconds(0.5f);

            // 全てのユニットが生成するのを待つ
            yield return StartCoroutine(WaitingForAllUserUnitSpawn());
            // Play is the phase OnPhotonPlayerDisconnected checks to decide whether a leaver still
            // needs an NPC spawn.
            SetPlayerPhase(PlayerPhase.Play);

            // ユニットのスポーンが終わった時点で UIを再設定
            Singleton<BattleUIController>.Instance.SetPartyUnit();

            // Removes the loading window and hides the global canvas now that units are ready.
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            Singleton<GameUIManager>.Instance.Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            Singleton<GameUIManager>.Instance.SetGlobalMenuActive(false);
            Singleton<GameUIManager>.Instance.Canvas.SetActive(false);
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<BattleUIController>.Instance.BattleMenuObj.SetBackButtonEvent();
            });

            if (IsTrainingMode)
            {
                // Training mode resets its dummy positions once everything is spawned.
                Singleton<TrainingManager>.Instance.ResetPosition();
            }

            BattleUI.SetActive(true);

            // AUTOの実行
            if (0 < CurrentQuestData.autoBattle)
            {
                // Plays the start animation in the restored auto state, for quests that allow
                // auto.
                Singleton<BattleUIController>.Instance.SetStartAnimation(IsAutoMode);
            }

            // チュートリアル用
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
            {
                // Tutorials use their own countdown and auto button.
                Singleton<BattleUIController>.Instance.TutorialCountStart();

                Singleton<BattleUIController>.Instance.TutorialAutoButton();
            }
            else
            {
                // Sliderの設定
                if (!Singleton<BattleConfig>.Instance.UnlimitedTime)
                {
                    // Starts the quest timer from zero with TimeOver as the expiry callback.
                    if (IsRaidBattle)
                    {
                        Singleton<BattleUIController>.Instance.CountStart(CurrentQuestData.timeLimit, 0, () => { TimeOver(); });
                    }
                    else
                    {
                        Singleton<BattleUIController>.Instance.CountStart(CurrentQuestData.timeLimit, 0, () => { TimeOver(); });
                    }

                    // A resumed solo battle restarts the timer from its saved elapsed time.
                    if (IsReturnSoloBattle)
                    {
                        Singleton<BattleUIController>.Instance.CountStart((IsRaidBattle ? CurrentQuestData.timeLimit : CurrentQuestData.timeLimit), ReturnSoloBattleEverySecondData.ElapsedTime, () => { TimeOver(); });
                    }
                }
            }

            // The timer is paused right after setup and resumed by CountResumption once the intro
            // finishes.
            Singleton<BattleUIController>.Instance.CountStop();

            // 最終ウェーブの際ボスが生成されるのを待つ
            if (IsFinalWave && Singleton<BattleMasterDataManager>.Instance.Wave.ExistsBoss)
            {
                // Waits for the master's bosses to appear. If this client became master since
                // spawning, it builds the wave itself once, in case the old master never did.
                while (PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses().Count == 0)
                {
                    // マスタークライアントが wave登録を行っていて、 MC交代時に正常にボスが登録出来ていなかった際の処理
                    if (mcPlayerID != PhotonNetwork.player.ID && PhotonNetwork.isMasterClient)
                    {
                        BuildWave(CurrentWave);
                        yield return Waits.Wait;
                        break;
                    }
                    yield return Waits.Wait;
                }

                // ボスは非表示にしておく
                List<Actor> bosses = PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses();
                // Bosses are hidden until the boss intro reveals them.
                for (int i = 0; i < bosses.Count; i++)
                {
                    bosses[i].Effects.UltHideColor();
                }
            }

            // One second before checking that all enemies have spawned.
            yield return new WaitForSeconds(1.0f);

            // ボスだけではなく処理終了まで待機する
            while (!PhotonSingleton<BattleSyncDataManager>.Instance.IsEnemySpawned())
            {
                // マスタークライアントが wave登録を行っていて、 MC交代時に正常にボスが登録出来ていなかった際の処理
                if (mcPlayerID != PhotonNetwork.player.ID && PhotonNetwork.isMasterClient)
                {
                    // Same takeover rebuild as the boss wait, here for any enemy.
                    BuildWave(CurrentWave);
                    yield return Waits.Wait;
                    break;
                }
                yield return Waits.Wait;
            }

            ///// このタイミングでターゲットを再度生成しておく
            MyActor.InitChangeTarget();

            // 解散しているプレイヤーが居た際 現在の 0000 の文字列を ActorViewID の文字列に切り替える
            Singleton<BattleUIController>.Instance.SetPlayerCommandCooldownList(MyUnitID);

            ///レアエネミーが出た時の演出
            Wave waveData = Singleton<BattleMasterDataManager>.Instance.Wave.Waves[CurrentWave];

            // Rare-enemy intro. The camera focuses on the x position of the last rare enemy found,
            // or 0 when none is found.
            if (waveData.IsRareEnemySpawn)
            {
                ICollection<Actor> enemys = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();

                float rareEnemyCoordinate = 0;
                foreach (EnemyActor enemy in enemys)
                {
                    if (enemy.IsRareEnemy)
                        rareEnemyCoordinate = enemy.transform.position.x;
                }

                // Cleared at wave start so the rare-kill flag applies to this wave's rare enemy.
                IsRareEnemyKilled = false;
                yield return new WaitForSeconds(0.5f);                                              // タイミング調整
                Singleton<BattleEffectManager>.Instance.RareMonsterInfo(waveData.RareGrade);
                PhotonSingleton<CameraManager>.Instance.Focus(rareEnemyCoordinate, false);
                yield return new WaitForSeconds(1.7f);
            }

            // 最終ウェーブの際は演出
            if (IsFinalWave && Singleton<BattleMasterDataManager>.Instance.Wave.ExistsBoss)
            {
                // ボスのレイドイベントの処理
                if (IsRaidBattle)
                {
                    // Boss music starts before the tutorial wait and warning effect.
                    Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(bossBGM), 0, 1000);
                }
                else
                {
                    Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(bossBGM), 0, 1000);
                }
                yield return StartCoroutine(Singleton<BattleTutorialManager>.Instance.WaitTutorial());

                // Warning effect, then gimmick focus on the bosses, then the first boss's HP bar.
                Singleton<BattleEffectManager>.Instance.PlayWarning();

                // ボス登場画面で任意についているギミックを表示する
                List<Actor> bosses = PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses();
                yield return StartCoroutine(GetComponent<GimmickInfoManager>().GimmickFocus(bosses));
                //フォーカスが終わった後にレイドボスならHPを表示する
                Singleton<BattleUIController>.Instance.BossHPHitActive(bosses[0].photonView.viewID);
                yield return new WaitForSeconds(2f);

                // Plays each boss's appear effect and off-screen marker, with a different spawn
                // effect for raids. Null entries are skipped.
                for (int i = 0; i < bosses.Count; i++)
                {
                    if (bosses[i] == null)
                    {
                        continue;
                    }

                    ActorEffects effect = bosses[i].GetComponent<ActorEffects>();
                    StartCoroutine(effect.BossAppear());
                    Singleton<BattleUIController>.Instance.SetOutUI(OutCameraUIController.SPRITE_TYPE.BOSS, bosses[i]);

                    if (IsRaidBattle)
                    {
                        Singleton<BattleEffectManager>.Instance.SpawnNatureBossEffect(bosses[i].transform.position);
                    }
                    else
                    {
                        Singleton<BattleEffectManager>.Instance.SpawnHadesBossEffect(bosses[i].transform.position);
                    }
                }

                // ボスが居る場合にはランダムでボスボイスを再生
                if (0 < bosses.Count && !Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
                {
                    // Plays the appear voice of one randomly chosen boss, skipped in tutorials.
                    Actor voiceBoss = bosses[UnityEngine.Random.Range(0, bosses.Count)];
                    PhotonSingleton<BattleSyncDataManager>.Instance.PlayBossAppearVoice(voiceBoss);
                }

                // バトル状態にするギミック以外のアビリティ効果を削除しておく
                for (int i = 0; i < bosses.Count; i++)
                {
                    // Removes gimmick abilities that are not meant to be active at battle start.
                    bosses[i].BossMonsterAbilityClass.SetGimmickAbility(0, false);
                }

                // ギミック情報表示開始
                yield return StartCoroutine(GetComponent<GimmickInfoManager>().ShowGimmickInfoBattleStart(bosses));
                yield return StartCoroutine(Singleton<BattleTutorialManager>.Instance.WaitTutorial3());

                // Starts the boss fight effect after the gimmick info and the third tutorial wait.
                Singleton<BattleEffectManager>.Instance.PlayBossStart();

                // バトルスタート時にMCを変更
                if (!IsSoloBattle && PhotonNetwork.isMasterClient)
                {
                    // The master may hand its role to a player on a local area network before
                    // combat. Unit ownership is reassigned afterwards.
                    ChangeMasterClient();
                    Singleton<BattleUIController>.Instance.ChangeUnitOwner();
                }

                yield return new WaitForSeconds(3f);
                // Lets each ally's traits react to the start of a boss wave.
                StartWaveTraits(true);
            }
            else
            {
                // Normal wave intro: battle music, tutorial wait and the wave banner (skipped in
                // training).
                Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(battleBGM));
                yield return StartCoroutine(Singleton<BattleTutorialManager>.Instance.WaitTutorial());

                // TrainingModeでは表示しない
                if (!IsTrainingMode)
                {
                    Singleton<BattleEffectManager>.Instance.PlayWaveStart(CurrentWave, Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count);
                }

                // バトルスタート時のボイス
                if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle() && PhotonNetwork.isMasterClient)
                {
                    // The master plays a random living ally's battle start voice, except in
                    // tutorials.
                    PhotonSingleton<BattleSyncDataManager>.Instance.PlayRandomAliveUnitVoice(CriSoundModel.BattleVoice.BattleStart);
                }

                // バトルスタート時にMCを変更
                if (!IsSoloBattle && PhotonNetwork.isMasterClient)
                {
                    ChangeMasterClient();
                    Singleton<BattleUIController>.Instance.ChangeUnitOwner();
                }

                if (!IsTrainingMode)
                {
                    // Training skips the 3-second pause before traits fire.
                    yield return new WaitForSeconds(3f);
                }
                StartWaveTraits(false);
            }


            // トレーニング以外の場合にはUIを非表示<UIを消す場所の強制
            if (!IsBattleEnd)
            {
                // Resumes the timer paused earlier. Solo non-training battles also show the job
                // tutorial movie once per job.
                Singleton<BattleUIController>.Instance.CountResumption();
                if (!IsTrainingMode && IsSoloBattle)
                {
                    if (!Singleton<BattleUIController>.Instance.WatchJobTutorial(MyActor.Status.Job))
                    {
                        if (!IsBattleEnd && !Singleton<BattleUIController>.Instance.GetJobPopupList().Contains(MyActor.Status.Job))
                        {
                            Singleton<BattleUIController>.Instance.JobTutorialMoviePOP(MyActor.photonView.viewID, MyActor.photonView.viewID, false);
                        }
                    }
                }
            }

            // The battle is now live. The room goes back to Play so joins and leaves are acted on
            // again.
            IsBattleStarted = true;
            InBattle = true;
            InOver = false;
            SetRoomStatusWait(false);
        }

        #region Situation Load

        /// <summary>
        /// RPC sent by each loading player to update that player's progress bar on the others.
        /// </summary>
        [PunRPC]
        private void SituationDownLoad(long userID,float parcent)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingUserUpdate(userID, parcent);
        }

        #endregion
        #region NetWorkState
        /// <summary>
        /// Stores or overwrites the sender's reported connection type.
        /// </summary>
        [PunRPC]
        private void SetUserNetworkReachabilityRPC(long id,int net)
        {
            if (userNetWorkReachability.ContainsKey(id))
            {
                userNetWorkReachability[id] = (NetworkReachability)net;
            }
            else
            {
                userNetWorkReachability.Add(id, (NetworkReachability)net);
            }
        }
        #endregion
        #region 通信切れのマスクライアントを変える機能
        /// <summary>
        /// Called by the master at battle start. Only a carrier data connection leads it to try
        /// TransferMaster.
        /// </summary>
        private void ChangeMasterClient()
        {
            if (PhotonNetwork.isMasterClient)
            {
                switch (Application.internetReachability)
                {
                    case NetworkReachability.NotReachable:
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        TransferMaster();
                        break;
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        break;
                }
            }
        }

        /// <summary>
        /// 通信切れのマスクラがクライアントの時に通信可能状態の人に渡す
        /// </summary>
        private void TransferMaster()
        {
            // Gives the master role to the first other player that is not mid-rejoin and has
            // reported a local area network connection. Enemy ownership follows the new master.
            foreach (PhotonPlayer photonPlayer in PhotonNetwork.otherPlayers)
            {
                // Players whose "rP" property equals Reconnect are skipped, since they cannot own
                // enemies yet.
                if (photonPlayer.customProperties.ContainsKey("rP") == true && (int)photonPlayer.customProperties["rP"] == (int)PlayerPhase.Reconnect)
                {
                    continue;
                }

                // The account ID is read from the player property named by LobbyString.
                long id = (long)photonPlayer.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)];

                if (userNetWorkReachability.ContainsKey(id))
                {
                    if (userNetWorkReachability[id] == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        // Stops at the first successful master change, so at most one transfer
                        // happens.
                        if (PhotonNetwork.SetMasterClient(photonPlayer))
                        {
                            PhotonSingleton<BattleSyncDataManager>.Instance.EnemyTransferOwnership(photonPlayer);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 戻ってきたらプレイヤー内の誰はさておいてマスクラが一番最初のプレイヤーに渡す
        /// </summary>
        private void ReturnMaster()
        {
            // 自分がスタートのマスターだったら自分がマスターなので返さないでよし
            if (Singleton<GameDataManager>.Instance.userData.Id == startMasterClient)
            {
                // Nothing to hand back when this client is the original master.
                return;
            }
            // スタートのマスタークラム自体が抜けてたらそのまま任せておけばいいので返さないでよし
            else if (DisconnectUser.Contains(startMasterClient))
            {
                // When the original master has disconnected, the current master keeps the role.
                return;
            }
            else
            {
                // Finds the original master among the other players (skipping ones mid-rejoin) and
                // hands the role back.
                foreach (PhotonPlayer photonPlayer in PhotonNetwork.otherPlayers)
                {
                    if (photonPlayer.customProperties.ContainsKey("rP") == true && (int)photonPlayer.customProperties["rP"] == (int)PlayerPhase.Reconnect)
                    {
                        continue;
                    }

                    long id = (long)photonPlayer.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)];

                    //開始時のIDと同じならマスタークラムを返してください
                    if (startMasterClient == id)
                    {
                        if (PhotonNetwork.SetMasterClient(photonPlayer))
                        {
                            // マスタークラスもどしてあげたよ
                            break;
                        }
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Chooses the connection mode. Solo goes offline, a recorded multiplayer return starts the
        /// rejoin, and a first multiplayer join is already in the room.
        /// </summary>
        private IEnumerator Connect()
        {
            if (IsSoloBattle)
            {
                PhotonSingleton<PhotonManager>.Instance.ConnectOfflineMode();
            }
            else if (PhotonSingleton<ReturnMultiBattleManager>.Instance.IsReturnBattle)
            {
                // Set before ReturnedBattle so Start takes the rejoin branch once the room is
                // joined.
                IsReconnecting = true;
                yield return null;

                PhotonSingleton<ReturnMultiBattleManager>.Instance.ReturnedBattle();
            }
            yield break;
        }

        /// <summary>
        /// Spawns one wave's enemies. Every client resets its hit counter, but only the master
        /// creates units, as room objects that other clients receive through Photon.
        /// </summary>
        private void BuildWave(int nextWave)
        {
            PhotonSingleton<HitsCounter>.Instance.Reset();

            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // Slot counter for boss depths. Raid boss or bosses use slots 0, 1…, then it resets to
            // 0 for mid-bosses.
            int pos = 0;
            Wave wave = Singleton<BattleMasterDataManager>.Instance.Wave.Waves[nextWave];

            // Raid Boss
            if (wave.RaidBossDetail != null)
            {
                // A raid boss replaces the normal boss, mid-boss and minion lists for that wave.
                SpawnRaidBoss(wave.RaidBossDetail, pos++);
            }
            else
            {
                // Boss
                for (int i = 0; i < wave.BossWaveDetails.Count; i++)
                {
                    // Entries with unit ID 0 are empty slots and take no depth slot.
                    if (wave.BossWaveDetails[i].UnitID == 0)
                        continue;

                    SpawnBoss(wave.BossWaveDetails[i], pos++);
                }

                pos = 0;

                // Mid-Boss
                for (int i = 0; i < wave.MidBossWaveDetails.Count; i++)
                {
                    if (wave.MidBossWaveDetails[i].UnitID == 0)
                        continue;

                    SpawnMidBoss(wave.MidBossWaveDetails[i], pos++);
                }

                // Minion
                for (int i = 0; i < wave.MinionWaveDetails.Count; i++)
                {
                    // Minions take depths from GetMinionZ; empty entries are skipped inside
                    // SpawnMinionBeta.
                    SpawnMinionBeta(wave.MinionWaveDetails[i]);
                }
            } // End.

            // Applies the depth-based height offset to every enemy model, using the same formula
            // as summoned minions.
            ICollection<Actor> enemys = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();
            foreach (Actor enemy in enemys)
            {
                Vector3 pos2 = enemy.ModelTransform.position;
                pos2.y = unitPosition.GetPositionY(pos2.z);
                enemy.ModelTransform.position = pos2;
            }

            // Tells the sync manager that this wave's enemies are in place.
            PhotonSingleton<BattleSyncDataManager>.Instance.BattleStart();
        }

        /// <summary>
        /// Runs on every client after WaveClearRPC. It clears the old wave's enemies, plays the
        /// transition, spawns the next wave on the master, re-places allies, plays the wave or boss
        /// intro and restarts AI and timer. A rejoining client skips straight to the shared resume
        /// steps.
        /// </summary>
        private IEnumerator WaveStart(short nextWave)
        {
            // Done on every client first, so the boss and enemy wait loops below only see the new
            // wave.
            PhotonSingleton<BattleSyncDataManager>.Instance.ClearEnemyActors();

            if (!IsReconnecting)
            {
                // A rejoining client skips the transition. It is repositioned later through
                // setPosition.
                yield return new WaitForSeconds(1.5f);
                // 敵倒しきったコルーチンで 再接続でWaveStart呼ばれるのでこちらで再接続をはじく
                Animator anime = Singleton<BattleEffectManager>.Instance.PlayBlackMove();
                Singleton<BattleUIController>.Instance.BlockRaycastEffect(true);
                // Reads layer 1 of the transition animator and polls it until its normalized time
                // passes 1, meaning one full play.
                AnimatorStateInfo animatorState = anime.GetCurrentAnimatorStateInfo(1);

                while (animatorState.normalizedTime <= 1f)
                {
                    animatorState = anime.GetCurrentAnimatorStateInfo(1);
                    yield return Waits.Wait;
                }

                // soloならセーブ
                if (IsSoloBattle && IsBattleStarted && !IsTrainingMode && !Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
                {
                    // A solo, non-training, non-tutorial battle is saved between waves so it can
                    // be resumed from the next wave.
                    Singleton<ReturnSoloBattleManager>.Instance.SaveSoloBattleData();
                }

                // 残っている倍速エフェクトを削除
                Singleton<BattleEffectManager>.Instance.ParticleItemFastforward();

                // Ult gauge initialized
                PhotonSingleton<UltManager>.Instance.TrainingInit();
                // Ally state is reset and lingering effects cleared before the next wave spawns.
                PhotonSingleton<BattleSyncDataManager>.Instance.ResetAllyActors();
                Singleton<BattleEffectManager>.Instance.ClearAliveEffects();
                // On the master, sends the current time to the others and has them pause at that
                // value.
                SyncTimeCountStop();
                // Spawning happens behind the black transition.
                BuildWave(nextWave);

                // Captured after BuildWave for the takeover checks below.
                int mcPlayerID = PhotonNetwork.masterClient.ID;

                Singleton<BattleUIController>.Instance.ResetCommand();

                yield return new WaitForSeconds(0.2f);
                // Waits 0.2 s, then puts the controlled unit and this client's NPC allies back on
                // their columns, facing right.
                SetPlayerPosition();

                // Stops camera shake and snaps the camera to the new positions.
                PhotonSingleton<CameraManager>.Instance.StopShake();
                PhotonSingleton<CameraManager>.Instance.TeleportCameraPosition();

                // 最終ウェーブの際ボスが生成されるのを待つ
                if (IsFinalWave && Singleton<BattleMasterDataManager>.Instance.Wave.ExistsBoss)
                {
                    // Same boss wait and master-takeover rebuild as in Start.
                    while (PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses().Count == 0)
                    {
                        // マスタークライアントが wave登録を行っていて、 MC交代時に正常にボスが登録出来ていなかった際の処理
                        if (mcPlayerID != PhotonNetwork.player.ID && PhotonNetwork.isMasterClient)
                        {
                            BuildWave(nextWave);
                            yield return Waits.Wait;
                            break;
                        }

                        yield return Waits.Wait;
                    }

                    // ボスは非表示にしておく
                    List<Actor> bosses = PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses();
                    for (int i = 0; i < bosses.Count; i++)
                    {
                        bosses[i].Effects.UltHideColor();
                    }
                }

                // An archer's aiming pose is cancelled so it does not carry into the new wave.
                if (MyActor.Status.Job == Job.Archer)
                {
                    MyActor.gameObject.GetComponent<ActorAnimation>().CancelAiming();
                }

                yield return new WaitForSeconds(1f);

                // ダンジョン時の ForceLayer再処理分
                Singleton<BattleEffectManager>.Instance.OnceAgainParticleEffect();

                // ボスだけではなく処理終了まで待機する
                while (!PhotonSingleton<BattleSyncDataManager>.Instance.IsEnemySpawned())
                {
                    // マスタークライアントが wave登録を行っていて、 MC交代時に正常にボスが登録出来ていなかった際の処理
                    if (mcPlayerID != PhotonNetwork.player.ID && PhotonNetwork.isMasterClient)
                    {
                        // A new master that finds enemies missing rebuilds the wave once.
                        BuildWave(nextWave);
                        yield return Waits.Wait;
                        break;
                    }
                    yield return Waits.Wait;
                }

                // Sets the transition animator's "wave" parameter to 2 to play its closing part.
                // The animator object is destroyed a second later.
                anime.SetInteger("wave", 2);
                MyActor.InitChangeTarget();
                yield return new WaitForSeconds(1f);
                Singleton<BattleUIController>.Instance.BlockRaycastEffect(false);
                Destroy(anime.gameObject);

                ///レアエネミーが出た時の演出
                Wave waveData = Singleton<BattleMasterDataManager>.Instance.Wave.Waves[CurrentWave];

                // CurrentWave already holds the new wave number here, because WaveClearRPC set it
                // before starting this coroutine.
                if (waveData.IsRareEnemySpawn)
                {
                    ICollection<Actor> enemys = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();

                    float rareEnemyCoordinate = 0;
                    foreach (EnemyActor enemy in enemys)
                    {
                        if (enemy.IsRareEnemy)
                            rareEnemyCoordinate = enemy.transform.position.x;
                    }

                    yield return new WaitForSeconds(0.5f);      // タイミング調整
                    Singleton<BattleEffectManager>.Instance.RareMonsterInfo(waveData.RareGrade);
                    PhotonSingleton<CameraManager>.Instance.Focus(rareEnemyCoordinate, false);

                    yield return new WaitForSeconds(1.7f);
                }
                // 最終ウェーブの際は演出
                if (IsFinalWave && Singleton<BattleMasterDataManager>.Instance.Wave.ExistsBoss)
                {
                    // ボスのレイドイベントの処理
                    if (IsRaidBattle)
                    {
                        // Boss intro for the final wave, mirroring Start but without tutorial
                        // waits or master transfer.
                        Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(bossBGM), 0, 1000);
                    }
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.GetBattleBgmName(bossBGM), 0, 1000);
                    }
                    Singleton<BattleEffectManager>.Instance.PlayWarning();

                    // ボス登場画面で任意にギミック情報を表示する
                    List<Actor> bosses = PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses();
                    yield return StartCoroutine(GetComponent<GimmickInfoManager>().GimmickFocus(bosses));
                    //フォーカスが終わった後にレイドボスならHPを表示する
                    Singleton<BattleUIController>.Instance.BossHPHitActive(bosses[0].photonView.viewID);
                    yield return new WaitForSeconds(2f);
                    // One extra frame after the HP bar appears, before the boss appear effects.
                    yield return Waits.Wait;

                    for (int i = 0; i < bosses.Count; i++)
                    {
                        if (bosses[i] == null)
                        {
                            continue;
                        }

                        ActorEffects effect = bosses[i].GetComponent<ActorEffects>();
                        StartCoroutine(effect.BossAppear());
                        Singleton<BattleUIController>.Instance.SetOutUI(OutCameraUIController.SPRITE_TYPE.BOSS, bosses[i]);

                        if (IsRaidBattle)
                        {
                            Singleton<BattleEffectManager>.Instance.SpawnNatureBossEffect(bosses[i].transform.position);
                        }
                        else
                        {
                            Singleton<BattleEffectManager>.Instance.SpawnHadesBossEffect(bosses[i].transform.position);
                        }
                    }

                    // ボスが居る場合にはランダムでボスボイスを再生
                    if (0 < bosses.Count)
                    {
                        Actor voiceBoss = bosses[UnityEngine.Random.Range(0, bosses.Count)];
                        PhotonSingleton<BattleSyncDataManager>.Instance.PlayBossAppearVoice(voiceBoss);
                    }

                    // バトル状態にするギミック以外のアビリティ効果を削除しておく
                    for (int i = 0; i < bosses.Count; i++)
                    {
                        bosses[i].BossMonsterAbilityClass.SetGimmickAbility(0, false);
                    }

                    yield return StartCoroutine(GetComponent<GimmickInfoManager>().ShowGimmickInfoBattleStart(bosses));

                    Singleton<BattleEffectManager>.Instance.PlayBossStart();
                    yield return new WaitForSeconds(3f);
                    StartWaveTraits(true);
                }
                else
                {
                    // Non-final waves show the banner with the wave number and total.
                    Singleton<BattleEffectManager>.Instance.PlayWaveStart(CurrentWave, Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count);
                    yield return new WaitForSeconds(3f);
                    StartWaveTraits(false);
                }
            }

            // A rejoining client repositions itself through CheckRoomStatus instead of
            // SetPlayerPosition here.
            if (IsReconnecting)
            {
                setPosition = true;
            }

            // 共通処理こっちだったwwww
            Singleton<BattleUIController>.Instance.CountResumption();
            // Shared resume for both paths: timer, battle menu, InBattle, ally AI, and the room
            // back to Play.
            Singleton<BattleUIController>.Instance.UpdateBattleMenu();
            InBattle = true;

            // CPU起動
            PhotonSingleton<BattleSyncDataManager>.Instance.StartAllyAIs();
            SetRoomStatusWait(false);
            yield break;
        }

        /// <summary>
        /// Called when a wave's enemies are all down. Every client records the clear, but only the
        /// master advances the wave and broadcasts either the next wave or the battle clear.
        /// </summary>
        public void WaveClear()
        {
            // 念の為連続で呼ばれた場合も無視
            if (clearTime == Time.time || !InBattle)
            {
                // Duplicate calls in the same frame, or calls outside battle, are ignored.
                return;
            }

            // Left set on non-master clients, so one that becomes master during the clear re-runs
            // WaveClear from OnMasterClientSwitched.
            InWaveClear = true;
            clearTime = Time.time;

            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // Advances the wave first, then compares it with the wave count. Example with 3 waves:
            // clearing wave 2 makes it 3, which is not above 3, so wave 3 starts; clearing wave 3
            // makes it 4, so the battle is cleared.
            if (Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count < ++CurrentWave)
            {
                // ラストウェーブなので、まずはクエリを叩いておく
                // 報酬受取待ちでイベントリザルトが出るパターンの報酬取得禁止有効を解除
                if (CurrentQuestData.questType == (int)GameDataManager.QuestType.MULTIQUEST || CurrentQuestData.questType == (int)GameDataManager.QuestType.EVENTMULTIQUEST)
                {
                    // For multi and event multi quests the room moves to Result, which also
                    // increments the room's quest count.
                    SetRoomPhase(RoomStatus.Result);
                }

                // Picks a random ally unit ID to speak the clear voice and looks up its cue, so
                // every client plays the same line.
                int resultVoiceSpeakerUnitID = Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList[UnityEngine.Random.Range(0, Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList.Count)];  // 誰かはざておいて結果ボイスのキャストした味方のUnitID
                int resultVoiceCueNumber = Singleton<CriSoundManager>.Instance.GetStageClearVoiceCueNumber(resultVoiceSpeakerUnitID, Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList);

                // The timer stops locally and on other clients before the clear is broadcast.
                Singleton<BattleUIController>.Instance.CountStop();
                SyncTimeCountStop();

                // ミッションのデータ送信
                photonView.RPC("SyncResultMissionDataRPC", PhotonTargets.OthersBuffered, new int[]
                {
                    Singleton<BattleMissionDataManager>.Instance.TotalComboCount,
                    Singleton<BattleMissionDataManager>.Instance.TotalDamage,
                    Singleton<BattleMissionDataManager>.Instance.MaxComboCount,
                    Singleton<BattleMissionDataManager>.Instance.MaxComboDamage,
                    Singleton<BattleMissionDataManager>.Instance.BreakCount,
                    Singleton<BattleMissionDataManager>.Instance.UltCount,
                    Singleton<BattleMissionDataManager>.Instance.BossDamage1,
                    Singleton<BattleMissionDataManager>.Instance.BossDamage2,
                    Singleton<BattleMissionDataManager>.Instance.MaxDamage
                },
                Singleton<BattleMissionDataManager>.Instance.MaxDamageUnit,
                Singleton<BattleMissionDataManager>.Instance.IsBossDownByUlt);


                // Raid damage is computed and, in raids with others, broadcast before
                // BattleClearRPC, so the result has the master's figures.
                SyncRaidBossDamages();
                // Buffered so a client joining late still receives the clear.
                photonView.RPC("BattleClearRPC", PhotonTargets.AllBuffered, resultVoiceSpeakerUnitID, resultVoiceCueNumber);
            }
            else
            {
                // Sent to all clients, including this one, which starts WaveStart through
                // WaveClearRPC.
                photonView.RPC("WaveClearRPC", PhotonTargets.All, CurrentWave);

                // ウェーブクリア時のボイス
                PhotonSingleton<BattleSyncDataManager>.Instance.PlayRandomAliveUnitVoice(CriSoundModel.BattleVoice.WaveClear);
                // Lets the solo save logic note the cleared wave.
                Singleton<ReturnSoloBattleManager>.Instance.WaveClear();
            }
        }

        /// <summary>
        /// Starts the next wave locally. Rejoining clients skip the clear effect and room wait but
        /// still adopt the wave number and run WaveStart.
        /// </summary>
        [PunRPC]
        private void WaveClearRPC(short nextWave)
        {
            if (!IsReconnecting)
            {
                InBattle = false;
                SetRoomStatusWait(true);
                Singleton<BattleEffectManager>.Instance.PlayWaveClear();
            }

            InWaveClear = false;
            Singleton<BattleUIController>.Instance.CountStop();
            // Adopts the master's wave number before WaveStart reads it.
            CurrentWave = nextWave;
            PhotonSingleton<BattleSyncDataManager>.Instance.StopAllyAIs();

            StartCoroutine(WaveStart(nextWave));
        }

        /// <summary>
        /// Coroutine RPC that ends the battle as a clear. It snapshots ally stats for the result,
        /// stops AI, may return the master role, plays the clear effects and starts the result
        /// communication.
        /// </summary>
        [PunRPC]
        private IEnumerator BattleClearRPC(int resultVoiceSpeakerUnitID, int resultVoiceCueNumber)
        {
            // 切断済みだったら ここで飛ばす
            if (IsReconnecting)
            {
                // A client still rejoining cannot show a clear, so it retires instead.
                Retire(true);
                yield break;
            }

            InBattle = false;
            InWaveClear = false;
            IsBattleEnd = true;

            //誰を出すか

            for (int i = 0; i < Singleton<BattleMasterDataManager>.Instance.ResultInfoList.Count; i++)
            {
                foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                {
                    if (ally == null)
                    {
                        continue;
                    }

                    // NPC units are matched against result entries whose user ID is 0.
                    if (!ally.IsNPC)
                    {
                        if (ally.UserID != Singleton<BattleMasterDataManager>.Instance.ResultInfoList[i].UserID)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (Singleton<BattleMasterDataManager>.Instance.ResultInfoList[i].UserID != 0)
                        {
                            continue;
                        }
                    }


                    // Stats are cast to int for the result record.
                    if (ally.Status.UnitID == Singleton<BattleMasterDataManager>.Instance.ResultInfoList[i].UnitID)
                    {
                        ResultUnitParamList.Add(new ResultUnitParam()
                        {
                            UserID = ally.UserID,
                            UniqueUnitID = Singleton<BattleMasterDataManager>.Instance.ResultInfoList[i].UniqueUnitID,
                            Atk = (int)ally.Status.Atk,
                            Hp = (int)ally.Status.HP,
                            Agi = (int)ally.Status.Agi
                        });
                    }
                }
            }

            Singleton<BattleUIController>.Instance.CloseMenu();

            // Stops an archer's aiming so the pose does not show behind the result.
            if (MyActor != null && MyActor.Status.Job == Job.Archer)
            {
                MyActor.IsAiming = false;
            }

            ResultVoiceSpeakerUnitID = resultVoiceSpeakerUnitID;
            ResultVoiceCueName = resultVoiceCueNumber;

            // CPU停止
            PhotonSingleton<BattleSyncDataManager>.Instance.StopAllyAIs();

            // Multiplayer mission data is gathered before the result.
            if (!IsSoloBattle)
            {
                Singleton<BattleMissionDataManager>.Instance.SetMultiMissionData();
            }

            // The master tries to return its role to the original master before results.
            if (!IsSoloBattle && PhotonNetwork.isMasterClient)
            {
                ReturnMaster();
            }

            // Clear BGM and effect after 2 seconds, then the result screen after 4 more.
            yield return new WaitForSeconds(2f);
            PhotonSingleton<UltManager>.Instance.TrainingInit();
            Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14], 0, 300);
            Singleton<BattleEffectManager>.Instance.PlayStageClear();

            yield return new WaitForSeconds(4f);
            Singleton<BattleEffectManager>.Instance.ClearAliveEffects();

            // ウォーリアー攻撃スキルが残ったままだと
            // ランキング画面でバグるのでボタン消した時点で攻撃スキルの残りを消す。
            if (MyActor != null && MyActor.Status.Job == Job.Warrior)
            {
                // A warrior's tornado skill is stopped before the result screen.
                MyActor.StopTornado();
            }

            BattleUI.SetActive(false);
            Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
            Singleton<BattleEffectManager>.Instance.MakeBattleResult();
            // Hides the battle UI, shows the global canvas and starts the result exchange.
            StartCoroutine(Singleton<BattleResultCommunicationManager>.Instance.ResultCommunication());
        }

        /// <summary>
        /// Coroutine RPC that ends a raid at time-up. It follows BattleClearRPC but shows the
        /// time-up effect and skips mission data gathering.
        /// </summary>
        [PunRPC]
        private IEnumerator RaidBattleTimeUpRPC(int resultVoiceSpeakerUnitID, int resultVoiceCueNumber)
        {
            // 切断済みだったら ここで飛ばす
            if (IsReconnecting)
            {
                Retire(true);
                yield break;
            }

            // Ignored if the battle already ended, for example by a clear in the same moment.
            if (IsBattleEnd)
            {
                yield break;
            }

            InBattle = false;
            IsBattleEnd = true;
            // Clears the pending time-over so a new master does not re-run TimeOver.
            InTimeOver = false;

            foreach (BattleMasterDataManager.ResultInfoIDs r in Singleton<BattleMasterDataManager>.Instance.ResultInfoList)
            {
                foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                {
                    if (ally == null)
                    {
                        continue;
                    }

                    // Same matching rule as BattleClearRPC: players by user ID, NPCs by result
                    // entries with user ID 0.
                    if ((!ally.IsNPC && ally.UserID == r.UserID) || (ally.IsNPC && r.UserID == 0))
                    {
                        if (ally.Status.UnitID == r.UnitID)
                        {
                            ResultUnitParamList.Add(new ResultUnitParam()
                            {
                                UserID = ally.UserID,
                                UniqueUnitID = r.UniqueUnitID,
                                Atk = (int)ally.Status.Atk,
                                Hp = (int)ally.Status.HP,
                                Agi = (int)ally.Status.Agi
                            });
                        }
                    }
                }
            }

            Singleton<BattleUIController>.Instance.CloseMenu();

            if (MyActor != null && MyActor.Status.Job == Job.Archer)
            {
                MyActor.IsAiming = false;
            }

            ResultVoiceSpeakerUnitID = resultVoiceSpeakerUnitID;
            ResultVoiceCueName = resultVoiceCueNumber;

            // CPU停止
            PhotonSingleton<BattleSyncDataManager>.Instance.StopAllyAIs();

            if (!IsSoloBattle && PhotonNetwork.isMasterClient)
            {
                ReturnMaster();
            }

            yield return new WaitForSeconds(2f);
            PhotonSingleton<UltManager>.Instance.TrainingInit();
            Singleton<BattleEffectManager>.Instance.PlayTimeUp();

            yield return new WaitForSeconds(3f);
            Singleton<BattleEffectManager>.Instance.ClearAliveEffects();
            BattleUI.SetActive(false);
            Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
            Singleton<BattleEffectManager>.Instance.MakeBattleResult();
            StartCoroutine(Singleton<BattleResultCommunicationManager>.Instance.ResultCommunication());
        }

        /// <summary>
        /// Master-only. Broadcasts the current timer value so other clients restart their timer
        /// from it.
        /// </summary>
        public void SyncTimeCount()
        {
            if (PhotonNetwork.player.isMasterClient)
            {
                photonView.RPC("SyncTimeCountRPC", PhotonTargets.Others, Singleton<BattleUIController>.Instance.GetCountTime());
            }
        }

        /// <summary>
        /// Restarts the local timer from the master's elapsed value, keeping TimeOver as the expiry
        /// callback.
        /// </summary>
        [PunRPC]
        private void SyncTimeCountRPC(float time)
        {
            if (IsRaidBattle)
            {
                Singleton<BattleUIController>.Instance.CountStart(CurrentQuestData.timeLimit, time, () => { TimeOver(); });
            }
            else
            {
                Singleton<BattleUIController>.Instance.CountStart(CurrentQuestData.timeLimit, time, () => { TimeOver(); });
            }
        }

        /// <summary>
        /// Master-only. Sends the current timer value so others set it and then pause.
        /// </summary>
        private void SyncTimeCountStop()
        {
            if (PhotonNetwork.player.isMasterClient)
            {
                photonView.RPC("SyncTimeCounStopRPC", PhotonTargets.Others, Singleton<BattleUIController>.Instance.GetCountTime());
            }
        }
        /// <summary>
        /// Sets the timer to the master's value and stops it, so every client freezes on the same
        /// time. Rejoining clients ignore it.
        /// </summary>
        [PunRPC]
        private void SyncTimeCounStopRPC(float time)
        {
            if (IsReconnecting)
            {
                return;
            }

            if (IsRaidBattle)
            {
                Singleton<BattleUIController>.Instance.CountStart(CurrentQuestData.timeLimit, time, () => { TimeOver(); });
            }
            else
            {
                Singleton<BattleUIController>.Instance.CountStart(CurrentQuestData.timeLimit, time, () => { TimeOver(); });
            }
            Singleton<BattleUIController>.Instance.CountStop();
        }

        /// <summary>
        /// Computes raid damage on this client. The total is start minus remaining when remaining
        /// is non-zero; each part's damage is its start minus its current health.
        /// </summary>
        private void SyncRaidBossDamages()
        {
            // 自身の計算沿い
            if ((long)RaidBossRemainTotalHP == 0)
            {
                RaidBossTotalDmg = 0;
            }
            else
            {
                RaidBossTotalDmg = (long)StartRaidBossRemainTotalHP - (long)RaidBossRemainTotalHP;
            }

            // Only parts present in both maps get an entry. A part at zero current health gets
            // damage 0.
            foreach (KeyValuePair<int, long> data in RaidBossHealth)
            {
                if (StartRaidBossHealth.ContainsKey(data.Key))
                {
                    if (data.Value == 0)
                    {
                        PartsDamages.Add(data.Key, 0);
                    }
                    else
                    {
                        PartsDamages.Add(data.Key, StartRaidBossHealth[data.Key] - data.Value);
                    }
                }
            }

            // 他の人の計算沿い
            if (IsRaidBattle && 0 < PhotonNetwork.otherPlayers.Length && PhotonNetwork.isMasterClient)
            {
                // In raids with others, the master's figures overwrite every client's, so the
                // result matches.
                photonView.RPC("SyncRaidBossDamagesRPC", PhotonTargets.All, PartsDamages, RaidBossTotalDmg);
            }
        }
        /// <summary>
        /// Replaces the local raid damage figures with the master's.
        /// </summary>
        [PunRPC]
        private void SyncRaidBossDamagesRPC(Dictionary<int, long> partsDamages, long raidBossTotalDmg)
        {
            PartsDamages = partsDamages;
            RaidBossTotalDmg = raidBossTotalDmg;
        }

        /// <summary>
        /// Timer expiry callback. Every client leaves battle and marks the time-over, but only the
        /// master decides the outcome: raids go to the time-up result, other battles to game over.
        /// </summary>
        private void TimeOver()
        {
            InBattle = false;
            InTimeOver = true;
            // A copy of the wave number, so the final-wave check below does not change
            // CurrentWave.
            short waveNum = CurrentWave;

            if (PhotonNetwork.isMasterClient)
            {
                if (IsRaidBattle)
                {
                    // 最終結果に味方にキャストしたUnitIDの中からランダムに１つ送信する
                    SetRoomPhase(RoomStatus.Result);
                    // Raid damage is synced before the time-up RPC.
                    SyncRaidBossDamages();

                    int resultVoiceSpeakerUnitID = Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList[UnityEngine.Random.Range(0, Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList.Count)];  // 誰かはざておいて結果ボイスのキャストした味方のUnitID
                    int resultVoiceCueNumber = Singleton<CriSoundManager>.Instance.GetStageClearVoiceCueNumber(resultVoiceSpeakerUnitID, Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList);

                    // Sent to all clients with the same voice choice.
                    photonView.RPC("RaidBattleTimeUpRPC", PhotonTargets.All, resultVoiceSpeakerUnitID, resultVoiceCueNumber);
                }
                else
                {
                    // On the final wave with every enemy dead, a clear is in progress, so
                    // time-over does nothing. Example with 3 waves: wave 3 gives 4 > 3, so the
                    // check applies.
                    if (Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count < ++waveNum)
                    {
                        //イベントギミックのボスが倒している最中だったらスルー
                        if (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDied())
                        {
                            return;
                        }
                    }


                    // Any other time-over counts as a defeat.
                    GameOver(true);
                }
            }
        }

        /// <summary>
        /// The master marks the room Finish so joins and rejoins are refused. Every caller
        /// broadcasts the buffered game-over RPC.
        /// </summary>
        public void GameOver(bool isTimeover = false)
        {
            if (PhotonNetwork.isMasterClient && PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
            {
                Hashtable roomstatushash = PhotonNetwork.room.customProperties;
                roomstatushash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = (int)RoomStatus.Finish;
                PhotonNetwork.room.SetCustomProperties(roomstatushash);
            }
            // Buffered so late joiners also receive the game over.
            photonView.RPC("GameOverRPC", PhotonTargets.AllBuffered, isTimeover);
        }
        /// <summary>
        /// Ends the battle on each client. The master destroys all networked objects, and the
        /// client retires: a rejoining client plainly, others with the time-over flag.
        /// </summary>
        [PunRPC]
        private void GameOverRPC(bool isTimeover)
        {
            Singleton<BattleUIController>.Instance.CloseContinuPop();

            if (PhotonNetwork.player.isMasterClient)
            {
                PhotonNetwork.DestroyAll();
            }

            if (IsReconnecting)
            {
                Retire(true);
            }
            else
            {
                Retire(false, isTimeover);
            }
        }
        /// <summary>
        /// Instantiates this client's networked unit on its party column at depth 0, registers it
        /// under this account, builds it and binds inputs and the camera to it.
        /// </summary>
        private void SpawnMyUnit(int unitID)
        {
            // Example: MyPositionIndex 2 gives x = -40 * 0.05 = -2.0, with y 0 and z 0.
            GameObject playerObj = PhotonNetwork.Instantiate(friendPrefabResourceName, GetPosition(unitPosition.GetAllyX(MyPositionIndex), 0), Quaternion.identity, 0);
            MyActor = playerObj.GetComponent<Actor>();

            // 自分の場合はDataManagerでゲットする
            (MyActor as AllyActor).RegisterActorObj(Singleton<UserDataController>.Instance.Id, unitID, MyActor.IsNPC);
            MyActor.BuildUnit(unitID, 0);
            MyActor.SetUnitCircle();

            AttackInput.SetActor(MyActor);
            EditorMovementInput.SetActor(MyActor);
            MobileMovementInput.SetActor(MyActor);
            PhotonSingleton<CameraManager>.Instance.SetActor(MyActor);

            // The audio listener follows the controlled unit.
            playerObj.AddComponent<CriAtomListener>();

            // TutorialScene 2の場合には特別な位置に配置する
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2())
            {
                // The second tutorial battle moves the player to x = 1.
                MyActor.transform.position = new Vector3(1, 0, MyActor.transform.position.z);
            }

            return;
        }

        /// <summary>
        /// Master-side spawn of a unit for a member who left before spawning. The unit is marked as
        /// an NPC and registered under that member's account and slot.
        /// </summary>
        private void SpawnOtherPlayerUnit(DisconnectedUserData userData)
        {

            // Proceeds only when the sync manager reports this user's unit as not yet present, so
            // repeated calls do not duplicate it.
            if (PhotonSingleton<BattleSyncDataManager>.Instance.GetInstancePlayerNumber(userData.UserID, userData.UnitID))
            {
                GameObject playerObj = PhotonNetwork.Instantiate(friendPrefabResourceName, GetPosition(unitPosition.GetAllyX(userData.PlayerNum), 0), Quaternion.identity, 0);

                Actor ally = playerObj.GetComponent<Actor>();
                // Marking it NPC lets the master's AI drive it.
                ally.IsNPC = true;
                (ally as AllyActor).RegisterActorObj(userData.UserID, userData.UnitID, ally.IsNPC);
                ally.BuildUnit(userData.UnitID);
            }

            return;
        }

        /// <summary>
        /// Master-side spawn of NPC allies. Each entry keyed 0 with a positive unit ID gets a unit
        /// on its party slot's column, unless one already exists.
        /// </summary>
        private void SpawnNPC()
        {
            foreach (KeyValuePair<int, Dictionary<long, int>> data in Singleton<BattleMasterDataManager>.Instance.AllyUnitIDs)
            {
                // The outer key is the party slot; UserIDs gives the account the NPC is registered
                // under.
                long npcOwner = Singleton<BattleMasterDataManager>.Instance.UserIDs[data.Key];
                foreach (KeyValuePair<long, int> unitIDs in data.Value)
                {
                    if (unitIDs.Key == 0 && 0 < unitIDs.Value && PhotonSingleton<BattleSyncDataManager>.Instance.GetInstancePlayerNumber(npcOwner, unitIDs.Value))
                    {
                        GameObject playerObj = PhotonNetwork.Instantiate(friendPrefabResourceName, GetPosition(unitPosition.GetAllyX(data.Key), 0), Quaternion.identity, 0);

                        Actor npc = playerObj.GetComponent<Actor>();
                        npc.IsNPC = true;
                        (npc as AllyActor).RegisterActorObj(npcOwner, unitIDs.Value, npc.IsNPC);
                        npc.BuildUnit(unitIDs.Value);
                    }
                }
            }

            return;
        }

        private void SpawnMinion(WaveUnitInfo wd)
        {
            if (wd.UnitID == 0)
            {
                return;
            }

            // 召喚位置をランダムに指定するため、RPCで飛ばす
            int mergedParams = BattleTools.MergeParams(wd.UnitID, wd.Position);
            // フォーカスが機能していないので一旦共通コールにしておく
            photonView.RPC("SpawnMinionRPC", PhotonTargets.AllBuffered, mergedParams, PhotonNetwork.AllocateViewID(), wd.DropInfoKey);
        }

        /// <summary>
        /// Moves the controlled unit back to its party column, keeping its depth, and faces it
        /// right. Then it resets ally colours and ranger status, and re-places NPC allies owned by
        /// this client.
        /// </summary>
        private void SetPlayerPosition()
        {
            // The column comes from the sync manager's slot number for the unit's view ID.
            MyActor.transform.position = GetPosition(unitPosition.GetAllyX(PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[MyActor.photonView.viewID]), (int)MyActor.transform.position.z);

            if (MyActor.IsFacingLeft())
            {
                MyActor.FaceRight(true);
            }

            ICollection<Actor> Allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            foreach (Actor Ally in Allys)
            {
                Ally.Effects.ResetColor();

                // 解散->再接続した際に弓スキルが消えない問題を暫定対応
                Ally.Skill.ResetRangerJobStatus(false);

                // Only NPC allies owned by this client are moved, so no two clients move the same
                // unit.
                if (Ally.IsNPC && Ally.photonView.isMine)
                {
                    Ally.transform.position = GetPosition(unitPosition.GetAllyX(PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[Ally.photonView.viewID]), (int)Ally.transform.position.z);

                    if (Ally.IsFacingLeft())
                    {
                        Ally.Flip(true);
                    }
                }
            }
        }

        [PunRPC]
        private void SpawnMinionRPC(int mergedParams, int minionViewID, int dropInfoKey)
        {
            int[] result = BattleTools.SeparateParams(mergedParams);
            int unitID = result[0];
            int pos = result[1];
            GameObject minionObj = (GameObject)Instantiate(Resources.Load(minionPrefabResourceName), GetPosition(pos, unitPosition.GetMinionZ()), Quaternion.identity);
            EnemyActor minion = minionObj.GetComponent<EnemyActor>();

            minion.photonView.viewID = minionViewID;
            minion.RegisterDropInfoKey(dropInfoKey);
            minion.BuildUnit(unitID);
        }

        /// <summary>
        /// Creates one wave minion as a room-owned object, using the trainer prefab in training.
        /// Rare status is applied before BuildUnit, and the drop key is registered afterwards.
        /// Returns null for unit ID 0.
        /// </summary>
        private Actor SpawnMinionBeta(WaveUnitInfo wd)
        {
            if (wd.UnitID == 0)
            {
                return null;
            }
            GameObject minionObj;
            if (IsTrainingMode)
            {
                // Scene objects belong to the room rather than to a player.
                minionObj = PhotonNetwork.InstantiateSceneObject(trainerPrefabResourceName, GetPosition(wd.Position, unitPosition.GetMinionZ()), Quaternion.identity, 0, null);
            }
            else
            {
                minionObj = PhotonNetwork.InstantiateSceneObject(minionPrefabResourceName, GetPosition(wd.Position, unitPosition.GetMinionZ()), Quaternion.identity, 0, null);
            }

            EnemyActor minion = minionObj.GetComponent<EnemyActor>();

            if (wd.IsRareEnemy)
            {
                minion.SetRareEnemy();
            }

            minion.BuildUnit(wd.UnitID);
            minion.RegisterDropInfoKey(wd.DropInfoKey);
            return minion;
        }

        /// <summary>
        /// Summons a minion mid-battle. Master-only, at a random x between -300 and 299 raw units
        /// (world -15 to about 15).
        /// </summary>
        public void SpawnMinion(int unitID)
        {
            if (!PhotonNetwork.isMasterClient || unitID == 0)
            {
                return;
            }

            WaveUnitInfo wd = new WaveUnitInfo();
            wd.UnitID = unitID;
            wd.Position = UnityEngine.Random.Range(-300, 300);

            Actor minion = SpawnMinionBeta(wd);
            if (minion != null)
            {
                // Marks it as summoned and gives it a random hate target before placing its
                // height.
                minion.SpawnSummonEnemy();
                PhotonSingleton<BattleSyncDataManager>.Instance.AddHateRandom(minion.photonView.viewID);

                // Same height-by-depth adjustment as BuildWave.
                Vector3 pos = minion.ModelTransform.position;
                pos.y = unitPosition.GetPositionY(pos.z);
                minion.ModelTransform.position = pos;
            }
        }

        /// <summary>
        /// Records the depth slot, then creates the mid-boss (or trainer) as a room object and
        /// builds it.
        /// </summary>
        private Actor SpawnMidBoss(WaveUnitInfo wd, int index)
        {
            MidBossPositionIndexes.Add(index);

            GameObject bossObj;
            if (IsTrainingMode)
            {
                bossObj = PhotonNetwork.InstantiateSceneObject(trainerPrefabResourceName, GetPosition(wd.Position, unitPosition.GetMidBossZ(index)), Quaternion.identity, 0, null);
            }
            else
            {
                bossObj = PhotonNetwork.InstantiateSceneObject(midBossPrefabResourceName, GetPosition(wd.Position, unitPosition.GetMidBossZ(index)), Quaternion.identity, 0, null);
            }

            EnemyActor boss = bossObj.GetComponent<EnemyActor>();

            boss.BuildUnit(wd.UnitID);
            boss.RegisterDropInfoKey(wd.DropInfoKey);
            return boss;
        }

        /// <summary>
        /// Summons a mid-boss mid-battle. Master-only, in the lowest free slot of 0 and 1, or slot
        /// 2 when both are taken.
        /// </summary>
        public void SpawnMidBoss(int unitID)
        {
            if (!PhotonNetwork.isMasterClient || unitID == 0)
            {
                return;
            }

            WaveUnitInfo wd = new WaveUnitInfo();
            wd.UnitID = unitID;
            wd.Position = UnityEngine.Random.Range(-300, 300);

            int index;
            if (!MidBossPositionIndexes.Contains(0))
            {
                index = 0;
            }
            else if (!MidBossPositionIndexes.Contains(1))
            {
                index = 1;
            }
            else
            {
                index = 2;
            }

            Actor boss = SpawnMidBoss(wd, index);

            // Marks it as summoned and gives it a random hate target.
            boss.SpawnSummonEnemy();
            PhotonSingleton<BattleSyncDataManager>.Instance.AddHateRandom(boss.photonView.viewID);
        }

        /// <summary>
        /// The boss's slot index is also passed to BuildUnit.
        /// </summary>
        private void SpawnBoss(WaveUnitInfo wd, int index)
        {
            GameObject bossObj = PhotonNetwork.InstantiateSceneObject(bossPrefabResourceName, GetPosition(wd.Position, unitPosition.GetBossZ(index)), Quaternion.identity, 0, null);
            EnemyActor boss = bossObj.GetComponent<EnemyActor>();

            boss.BuildUnit(wd.UnitID, index);
            boss.RegisterDropInfoKey(wd.DropInfoKey);
        }

        /// <summary>
        /// Raid bosses use the raid prefab at boss slot depths.
        /// </summary>
        private void SpawnRaidBoss(WaveUnitInfo wd, int index)
        {
            GameObject bossObj = PhotonNetwork.InstantiateSceneObject(raidBossPrefabResourceName, GetPosition(wd.Position, unitPosition.GetBossZ(index)), Quaternion.identity, 0, null);
            EnemyActor boss = bossObj.GetComponent<EnemyActor>();

            boss.BuildUnit(wd.UnitID);
            boss.RegisterDropInfoKey(wd.DropInfoKey);
        }

        /// <summary>
        /// Converts layout units to world position: x is scaled by 0.05, y stays 0 and z is used as
        /// given. Example: (-60, 240) gives (-3, 0, 240).
        /// </summary>
        private Vector3 GetPosition(int x, int z)
        {
            return new Vector3(x * 0.05f, 0, z);
        }

        /// <summary>
        /// Master-only room status write under "RS". Entering Result also increments the quest
        /// count "QC", which is stored as a string, for example "2" becomes "3".
        /// </summary>
        protected void SetRoomPhase(RoomStatus phase)
        {
            if (IsSoloBattle)
            {
                return;
            }

            if (PhotonNetwork.isMasterClient)
            {
                Hashtable roomphasehash = PhotonNetwork.room.customProperties;
                roomphasehash["RS"] = phase;

                if (phase == RoomStatus.Result)
                {
                    int questCount = ZalviNixExtensions.ToInt32(roomphasehash["QC"].ToString());
                    questCount++;
                    roomphasehash["QC"] = questCount.ToString();
                }
                PhotonNetwork.room.SetCustomProperties(roomphasehash);
            }
        }

        /// <summary>
        /// Publishes this client's phase under player property "P"; other clients read it in
        /// WaitingForOtherPlayerPhase.
        /// </summary>
        protected void SetPlayerPhase(PlayerPhase phase)
        {
            Hashtable hash = new Hashtable
            {
                {"P", phase}
            };
            PhotonNetwork.player.SetCustomProperties(hash);
        }

        /// <summary>
        /// Clears the "rP" reconnect marker after a rejoin completes, so others include this player
        /// again.
        /// </summary>
        protected void ResetReconnectPhase()
        {
            if (PhotonNetwork.player.customProperties.ContainsKey("rP") == true)
            {
                Hashtable hash = new Hashtable
                {
                    {"rP", PlayerPhase.None }
                };
                PhotonNetwork.player.SetCustomProperties(hash);
            }
        }

        /// <summary>
        /// Waits until every other player reports phase1 (or phase2, or Play when phase2 is None).
        /// Offline play and rejoins return at once, a party of one stops polling, and the wait ends
        /// once a master client exists.
        /// </summary>
        private IEnumerator WaitingForOtherPlayerPhase(PlayerPhase phase1, PlayerPhase phase2 = PlayerPhase.None)
        {
            // offlineだったら抜けてよし
            if (PhotonNetwork.offlineMode || IsReconnecting)
            {
                yield break;
            }

            bool waiting = true;
            int readyCount = 0;

            while (waiting)
            {
                // Polls every two frames.
                yield return null;
                yield return null;

                if (PlayerCount == 1)
                {
                    break;
                }

                foreach (PhotonPlayer photonPlayer in PhotonNetwork.otherPlayers)
                {
                    // A player without "P" yet breaks out of the foreach. The count then falls
                    // short and the loop retries.
                    if (photonPlayer.customProperties.ContainsKey("P") == false)
                    {
                        break;
                    }

                    //再接続し戻す人は判定に加えない
                    if (photonPlayer.customProperties.ContainsKey("rP") == true && (int)photonPlayer.customProperties["rP"] == (int)PlayerPhase.Reconnect
                        && (int)photonPlayer.customProperties["P"] == (int)PlayerPhase.None)
                    {
                        // A rejoining player still at phase None counts as ready, so the wait does
                        // not stall on it.
                        readyCount++;
                        continue;
                    }


                    // With two phases given, either counts. Example: SpawnReady or Spawned.
                    if (phase2 != PlayerPhase.None)
                    {
                        if (((int)photonPlayer.customProperties["P"] == (int)phase1) ||
                            ((int)photonPlayer.customProperties["P"] == (int)phase2))
                        {
                            readyCount++;
                        }
                    }
                    else
                    {
                        // With one phase given, Play also counts, so players who have already
                        // moved on do not block.
                        if (((int)photonPlayer.customProperties["P"] == (int)phase1) ||
                            ((int)photonPlayer.customProperties["P"] == (int)PlayerPhase.Play))
                        {
                            readyCount++;
                        }
                    }
                }

                // Everyone is ready once the count reaches the number of other players. Otherwise
                // the count resets for the next poll.
                if (PhotonNetwork.otherPlayers.Length <= readyCount)
                {
                    waiting = false;
                }
                else
                {
                    readyCount = 0;
                }
            }

            // A master must exist before spawning logic continues.
            while (PhotonNetwork.masterClient == null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Loops until every ally unit listed in master data exists. Each pass the master respawns
        /// missing NPCs and leavers' units, and a rejoining client gives up if the room leaves
        /// play.
        /// </summary>
        private IEnumerator WaitingForAllUserUnitSpawn()
        {
            // チェック中に全てのプレイヤーが戻ってこないかチェックするフラグ
            var allUnitSpawn = false;
            var noallUnitSpawn = false;

            // そっちにオブジェクトがないなら
            // 全てのオブジェクトが生成している状態ならBREAK
            while (!allUnitSpawn)
            {
                // Reset each pass, so one missing unit keeps the loop going.
                noallUnitSpawn = false;
                // 味方に存在するIDはプレイヤーから送られてIDなので、ここはUserBaseで処理する
                foreach (KeyValuePair<int, Dictionary<long, int>> data in Singleton<BattleMasterDataManager>.Instance.AllyUnitIDs)
                {
                    long userID = Singleton<BattleMasterDataManager>.Instance.UserIDs[data.Key];

                    // プレイヤー全員分を確認するユニットが生成されてなかったら処理を実行
                    foreach (KeyValuePair<long, int> IDs in data.Value)
                    {
                        // Any positive unit ID the sync manager reports as missing keeps waiting.
                        if (0 < IDs.Value && PhotonSingleton<BattleSyncDataManager>.Instance.GetInstancePlayerNumber(userID, IDs.Value))
                        {
                            noallUnitSpawn = true;
                        }

                    }
                }

                if (!noallUnitSpawn)
                {
                    allUnitSpawn = true;
                }
                else
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        SpawnNPC();
                        // 初回接続時に何かしらの理由で接続出来ていない人の分处理を実行
                        if (0 < disconnectedUsers.Count)
                        {
                            for (int i = 0; i < disconnectedUsers.Count; i++)
                            {
                                SpawnOtherPlayerUnit(disconnectedUsers[i]);
                            }
                        }
                    }

                    // Half a second between checks.
                    yield return new WaitForSeconds(0.5f);
                }

                // 戦闘再開時は数値判定 floatなので普通に処理すると HPの0は nullが返ってくる為お守りに変数宣言を付けておく
                // Nativeの場合は NDK Break Pointが発動する
                if (IsReconnecting)
                {
                    // While rejoining, missing status or quest count, or a status of Wait, Result
                    // or Finish, means the battle is gone and the client retires.
                    object roomStatus = PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)];
                    object roomQuestCount = PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)];

                    if (roomStatus == null || roomQuestCount == null ||
                        (int)roomStatus == (int)RoomStatus.Wait ||
                        (int)roomStatus == (int)RoomStatus.Result ||
                        (int)roomStatus == (int)RoomStatus.Finish)
                    {
                        Retire(true);
                        yield break;
                    }
                }

            }
        }

        /// <summary>
        /// Stores deaths for party slot num, inserting or overwriting.
        /// </summary>
        public void SetUnitDeathCount(int num, int death)
        {
            if (!unitDeathCount.ContainsKey(num))
            {
                unitDeathCount.Add(num, death);
            }
            else
            {
                unitDeathCount[num] = death;
            }
        }

        /// <summary>
        /// Returns 0 for slots never set.
        /// </summary>
        public int GetUnitDeathCount(int num)
        {

            if (!unitDeathCount.ContainsKey(num))
            {
                return 0;
            }
            else
            {
                return unitDeathCount[num];
            }
        }

        /// <summary>
        /// Called when the controlled unit dies. Solo-type quests switch control to a living ally,
        /// while multiplayer asks the master to count the death.
        /// </summary>
        public void PlayerDead(int viewID)
        {
            if (CurrentQuestData.questType == (int)GameDataManager.QuestType.QUEST || CurrentQuestData.questType == (int)GameDataManager.QuestType.BATTLESTEP ||
               CurrentQuestData.questType == (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST || IsSoloBattle)
            {
                //解散出来るのはレイドだけなのでシリアルやソロは適当な味方にスイッチして次に進む
                SwitchPlayerUnit();
                return;
            }

            // The master counts the death and decides revive or defeat.
            photonView.RPC("PlayerDeadRPC", PhotonTargets.MasterClient, viewID, PhotonNetwork.player);
            return;
        }
        //退却コマンドが同時に二人以上から送られてきた時に誰がプレイヤーでも二度死の音が出現してしまうので送られてきたユニットIDを内から見えるようにする
        public void SetUnitDeathViewid(int viewID)
        {
            // 既に後続の処理で死亡を追加していた場合は、登録しなおさない
            if (DeathPlayerUnitViewID.Contains(viewID))
            {
                return;
            }

            // Added once per view ID until RemoveUnitDeathViewid is called.
            DeathPlayerUnitViewID.Add(viewID);
        }

        public void RemoveUnitDeathViewid(int viewID)
        {
            if (!DeathPlayerUnitViewID.Contains(viewID))
            {

                return;
            }

            DeathPlayerUnitViewID.Remove(viewID);
        }

        public bool GetUnitDeathViewid(int viewID)
        {
            return DeathPlayerUnitViewID.Contains(viewID);
        }

        /// <summary>
        /// Master-only. Counts an ally death and broadcasts the totals.
        /// </summary>
        public void AllyDeath()
        {
            if (PhotonNetwork.isMasterClient)
            {
                TotalDeathCount += 1;
                photonView.RPC("SyncTotalDeathCountRPC", PhotonTargets.All, TotalDeathCount, TotalContinueCount);
            }
        }

        /// <summary>
        /// After the battle has ended this does nothing. Otherwise every ally this client owns
        /// collects the orb.
        /// </summary>
        public void AllyGetOrb()
        {
            if (IsBattleEnd)
            {
                return;
            }

            foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
            {
                if (ally.photonView.isMine)
                {
                    (ally as AllyActor).GetOrb();
                }
            }
        }

        /// <summary>
        /// Master-side death handling. It spends a heart and syncs it; past the budget the room
        /// waits and all clients see defeat, otherwise a player's unit is revived.
        /// </summary>
        [PunRPC]
        private void PlayerDeadRPC(int continuePlayerViewID, PhotonPlayer deadPlayer)
        {
            // Example with HeartMax 3: the fourth death makes DeathCount 4, which exceeds 3, so
            // defeat unless BattleConfig ignores death count.
            DeathCount += 1;
            photonView.RPC("SyncDeathCountRPC", PhotonTargets.All, DeathCount);

            if (HeartMax < DeathCount && !Singleton<BattleConfig>.Instance.IgnoreDeathCount)
            {
                short waveNum = CurrentWave;

                // Final wave with every enemy dead means a clear is underway, so the defeat is
                // skipped.
                if (Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count < ++waveNum)
                {
                    //イベントギミックのボスが倒している最中だったらスルー
                    if (PhotonNetwork.isMasterClient && PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDied())
                    {
                        return;
                    }
                }

                // Holds the room in MasterWait while the continue choice is pending.
                SetRoomStatusWait(true);

                // 誰も敗北している最中でなければコンティニューポップを出す
                photonView.RPC("LoseRPC", PhotonTargets.All);
            }
            else
            {
                // 味方のユニットが死んだ時は切り替えの対象となるのでプレイヤーが死に続けるのを防ぐためにプレイヤーならば蘇生させない。
                if (!PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(continuePlayerViewID).IsNPC)
                {
                    // Only units owned by players are revived here; NPC deaths are left alone.
                    photonView.RPC("ReviveRPC", PhotonTargets.All, continuePlayerViewID, false);
                }
            }
        }

        /// <summary>
        /// Revives the ally with this view ID on every client. isContinue tells Revive whether this
        /// came from a continue.
        /// </summary>
        [PunRPC]
        private void ReviveRPC(int viewID, bool isContinue)
        {
            Actor targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID);
            targetActor.Revive(isContinue);
        }

        [PunRPC]
        private void SyncTotalDeathCountRPC(int totalDeathCount, int totalContinueCount)
        {
            TotalDeathCount = totalDeathCount;
            TotalContinueCount = totalContinueCount;
        }

        /// <summary>
        /// Adopts the master's heart count and redraws the hearts.
        /// </summary>
        [PunRPC]
        private void SyncDeathCountRPC(int deathCount)
        {
            DeathCount = deathCount;
            Singleton<BattleUIController>.Instance.UpdateHeartObj();
        }

        [PunRPC]
        private void SyncCurrentWaveRPC(short currentWave)
        {
            CurrentWave = currentWave;
        }

        [PunRPC]
        private void SyncRareEnemyKillCountRPC(bool rareEnemyKillCount)
        {
            IsRareEnemyKilled = rareEnemyKillCount;
        }

        [PunRPC]
        private void SyncMissionDataRPC(int[] missionData, long maxDamageUnit, bool isBossDownByUlt)
        {
            Singleton<BattleMissionDataManager>.Instance.SyncMissionData(missionData, maxDamageUnit, isBossDownByUlt);
        }

        /// <summary>
        /// Marks that the master's final mission data has arrived, then applies it.
        /// </summary>
        [PunRPC]
        private void SyncResultMissionDataRPC(int[] missionData, long maxDamageUnit, bool isBossDownByUlt)
        {
            Singleton<BattleMissionDataManager>.Instance.IsResultMissionDataReceived = true;
            Singleton<BattleMissionDataManager>.Instance.SyncMissionData(missionData, maxDamageUnit, isBossDownByUlt);
        }

        /// <summary>
        /// Starts the defeat flow once. MyActor plays its lose state and ContinuePop decides
        /// between game over and the continue popup.
        /// </summary>
        [PunRPC]
        private void LoseRPC()
        {
            if (InLose)
            {
                return;
            }

            InLose = true;

            if (MyActor != null)
            {
                MyActor.Lose();
            }

            StartCoroutine("ContinuePop");
        }

        /// <summary>
        /// Decides what follows a defeat. A clear in progress wins; a disconnected player1 in
        /// multiplayer or a used-up continue limit leads to game over from the master; otherwise
        /// the continue popup opens.
        /// </summary>
        private IEnumerator ContinuePop()
        {
            if (!IsReconnecting)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Copy of the wave number for the final-wave check.
            short waveNum = CurrentWave;

            if (Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count < ++waveNum)
            {
                //イベントギミックのボスが倒している最中だったらスルー
                if (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDied())
                {
                    yield break;
                }
            }

            if (!IsReconnecting)
            {
                Singleton<BattleEffectManager>.Instance.PlayGameOver();
            }

            bool over = false;

            // In multiplayer, continue is not offered once player1 has disconnected.
            if (!IsSoloBattle && DisconnectUser.Contains(CurrentQuestData.player1))
            {
                over = true;
            }

            // Example: ContinueMaxCount 2 and TotalContinueCount 2 means over. A limit of -1 never
            // ends it here.
            if (TotalContinueCount >= ContinueMaxCount && ContinueMaxCount != -1)
            {
                over = true;
            }

            if (!IsReconnecting)
            {
                // GameOverの画面表示までの時間調整
                yield return new WaitForSeconds(2.5f);
            }

            // Only the master ends the battle; others wait for its GameOverRPC.
            if (over)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    GameOver();
                }

                yield break;
            }

            // ゲームオーバー時のボイスを再生
            if (MyActor != null)
            {
                Singleton<CriSoundManager>.Instance.PlayBattleVoice(MyActor.photonView.viewID, MyActor.Status.UnitID, CriSoundModel.BattleVoice.GameOver);
            }

            // The popup is interactive for player1 or in solo; other players see it without the
            // choice.
            Singleton<BattleUIController>.Instance.ContinuePop((CurrentQuestData.player1 == Singleton<GameDataManager>.Instance.userData.Id || IsSoloBattle));
        }

        /// <summary>
        /// Entry point for the continue button; the server call runs as a coroutine.
        /// </summary>
        public void Continue()
        {
            StartCoroutine(ContinueCoroutine());
        }

        /// <summary>
        /// Declining leads to game over only for player1, a master standing in for a disconnected
        /// player1, or solo.
        /// </summary>
        public void NoContinue()
        {
            // ホストの場合は負けを飛ばす
            if (CurrentQuestData.player1 == Singleton<GameDataManager>.Instance.userData.Id || (PhotonNetwork.isMasterClient && DisconnectUser.Contains(CurrentQuestData.player1) || IsSoloBattle))
            {
                GameOver();
            }
        }

        /// <summary>
        /// Posts a continue request for the quest type and, on success, broadcasts ContinueRPC.
        /// Unknown quest types stop without a request, and a failed request leaves the popup as it
        /// is.
        /// </summary>
        private IEnumerator ContinueCoroutine()
        {
            // The continue endpoint is appended to the development server path.
            string continueUrl = Singleton<GameDataManager>.Instance.GetDevelopmentServerPath();
            Dictionary<string, string> query = new Dictionary<string, string>();

            switch ((GameDataManager.QuestType)CurrentQuestData.questType)
            {
                case GameDataManager.QuestType.QUEST:
                    continueUrl += storyQuestContinueUrl;
                    query.Add("zid", CurrentQuestData.zoneId.ToString());
                    break;
                case GameDataManager.QuestType.BATTLESTEP:
                    continueUrl += battleStepContinueUrl;
                    query.Add("sid", CurrentQuestData.questId.ToString());
                    query.Add("dif", CurrentQuestData.difficulty.ToString());
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    continueUrl += multiContinueUrl;
                    query.Add("sid", CurrentQuestData.shardIndex.ToString());
                    query.Add("rid", Singleton<BattleConnectData>.Instance.roomId.ToString());
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    if (CurrentQuestData.eventType == 2000)
                    {
                        continueUrl += guildRaidContinueUrl;
                    }
                    else
                    {
                        continueUrl += (IsRaidBattle) ? raidContinueUrl : eventContinueUrl;
                    }
                    query.Add("sid", CurrentQuestData.shardIndex.ToString());
                    query.Add("rid", Singleton<BattleConnectData>.Instance.roomId.ToString());
                    break;
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    continueUrl += soloExpContinueUrl;
                    query.Add("zid", CurrentQuestData.questId.ToString());
                    break;
                default:
                    yield break;
            }

            // The current wave is sent with every continue request.
            query.Add("current_wave", CurrentWave.ToString());

            // The response is disposed when the block exits, after it completes.
            using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(continueUrl, query, true))
            {

                while (!res.IsDone)
                {
                    yield return null;
                }

                if (res.Error == null)
                {
                    photonView.RPC("ContinueRPC", PhotonTargets.All);
                }
            }
        }

        /// <summary>
        /// Applies a continue on every client. It counts it, closes the popup, resets hearts, and
        /// revives this client's unit plus NPC and disconnected-player units on the master's side.
        /// Solo-type quests also switch control back to the first own unit.
        /// </summary>
        [PunRPC]
        private void ContinueRPC()
        {
            // Each client counts continues locally, so ContinuePop's limit check uses the same
            // total everywhere.
            TotalContinueCount += 1;

            Singleton<BattleUIController>.Instance.SetActiveFadeoutImage(false);
            Singleton<BattleUIController>.Instance.CloseContinuPop();
            InLose = false;
            // A continue restores the full heart budget.
            DeathCount = 0;

            if (!IsReconnecting)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.PartyRest);
            }

            // Each client revives its own unit; a rejoining client does not.
            if (MyActor != null && !IsReconnecting)
            {
                photonView.RPC("ReviveRPC", PhotonTargets.All, MyActor.photonView.viewID, true);
            }

            // 再接続中のキャラクターを適切な状態に戻す
            if (PhotonNetwork.isMasterClient)
            {
                // The master also revives units nobody controls.
                ICollection<Actor> allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
                foreach (Actor ally in allys)
                {
                    if (ally == null)
                    {
                        continue;
                    }

                    //１Pの場合コンティニューするのが４Pでも味方キャラ以外再接続か解散で蘇生した時
                    //残りの３Pが復活してないからここで値が復活して居ない時に復活させるコードを差込
                    if (ally.IsNPC || PhotonSingleton<BattleManager>.Instance.DisconnectUser.Contains(ally.UserID)
                        && (PhotonSingleton<BattleSyncDataManager>.Instance.GetPlayerName(PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] - 1) != "NPC"))
                    {
                        // Revived: NPC units, and units of disconnected users whose slot name is
                        // not "NPC".
                        photonView.RPC("ReviveRPC", PhotonTargets.All, ally.photonView.viewID, true);
                    }
                }
            }

            // チュートリアルでの退却時にチュートリアル判定を行う必要があるので
            if (CurrentQuestData.questType == (int)GameDataManager.QuestType.QUEST || CurrentQuestData.questType == (int)GameDataManager.QuestType.BATTLESTEP
            || CurrentQuestData.questType == (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST || IsSoloBattle)
            {
                // For story, battle step, solo experience and solo battles, control returns to the
                // unit spawned first, found by DefaultMyUnitID, and its input, camera, skills and
                // UI are rebound.
                Singleton<BattleUIController>.Instance.InitialAllyUIPosition();
                MyActor.IsNPC = true;
                MyActor.RemoveUnitCircle();
                MyActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(DefaultMyUnitID);
                MyActor.IsNPC = false;
                MyActor.SetUnitCircle();
                MyActor.BranchID = 0;
                MyActor.ResetBrancFireballObj();
                MyActor.AnimationEventController.InitArbitraryBranchAnimation(0);
                MyActor.InitChangeTarget();

                // ミニメンを所定の位置に
                unitPosition.SetAllyPositionZ();

                AttackInput.SetActor(MyActor);
                EditorMovementInput.SetActor(MyActor);
                MobileMovementInput.SetActor(MyActor);
                PhotonSingleton<CameraManager>.Instance.SetActor(MyActor);
                MyUnitID = MyActor.Status.UnitID;
                (MyActor as AllyActor).ChangePlayerRecastAll();
                Singleton<BattleEffectManager>.Instance.DestoryRangerJobArrow();
                Singleton<BattleEffectManager>.Instance.ResetRangerJobArrow(MyActor.photonView.viewID);
                Singleton<BattleUIController>.Instance.ResetTargetIcon(MyActor);
                Singleton<BattleUIController>.Instance.SetPlayerCommandCooldownList(MyActor.Status.UnitID);
                MyActor.Skill.SetRangerStatus(MyActor.Skill.RangerStatus);
                // The ult slider is set as a percentage. Example: charge 30 of a 120 recast gives
                // 25.
                Singleton<BattleUIController>.Instance.SetUltSliderValue(MyActor.photonView.viewID, (int)((float)MyActor.CurrentUltCharge / (float)MyActor.UltRecastTime * 100));
            }


            // The hearts refill, and the room returns to play.
            Singleton<BattleUIController>.Instance.HeartRecovery();
            SetRoomStatusWait(false);
        }

        #region Reconnect
        //自分の戦闘復帰の時は混乱を防ぐために見なおしを行います
        [PunRPC]
        private void CheckReconnectRPC(long userID, PhotonPlayer newPlayer)
        {
            // Runs on the master. It releases the room wait when no ult, defeat or other hold is
            // active, then accepts or refuses the rejoining user.
            string id = userID.ToString();

            // マスタークラスが受けているものの中でULT実行中かチェック
            if (PhotonSingleton<UltManager>.Instance.GetCount() == 0 && PhotonNetwork.isMasterClient && !InUlt && !InLose && InBattle)
            {
                // Lets the rejoining client's CheckRoomStatus stop waiting.
                SetRoomStatusWait(false);
            }

            // Accepts when the sync manager lists this user as rejoining and the battle has not
            // ended.
            if (PhotonSingleton<BattleSyncDataManager>.Instance.IsReconnectPlayer(id) && !IsBattleEnd)
            {
                // The reply goes to the rejoining player alone.
                photonView.RPC("ReconnectRPC", newPlayer, true);
                if (newPlayer == null)
                {
                    return;
                }

                // Gives the user's units back to the new player.
                PhotonSingleton<BattleSyncDataManager>.Instance.TransferOwnership(id, newPlayer);

                // 再接続で必要な情報をここで送信する
                photonView.RPC("SyncDeathCountRPC", PhotonTargets.All, DeathCount);
                // Wave and rare-kill counters go to all clients; mission data goes only to the
                // rejoining player.
                photonView.RPC("SyncCurrentWaveRPC", PhotonTargets.All, CurrentWave);
                photonView.RPC("SyncRareEnemyKillCountRPC", PhotonTargets.All, IsRareEnemyKilled);
                photonView.RPC("SyncMissionDataRPC", newPlayer,
                new int[]
                {
                    Singleton<BattleMissionDataManager>.Instance.TotalComboCount,
                    Singleton<BattleMissionDataManager>.Instance.TotalDamage,
                    Singleton<BattleMissionDataManager>.Instance.MaxComboCount,
                    Singleton<BattleMissionDataManager>.Instance.MaxComboDamage,
                    Singleton<BattleMissionDataManager>.Instance.BreakCount,
                    Singleton<BattleMissionDataManager>.Instance.UltCount,
                    Singleton<BattleMissionDataManager>.Instance.BossDamage1,
                    Singleton<BattleMissionDataManager>.Instance.BossDamage2,
                    Singleton<BattleMissionDataManager>.Instance.MaxDamage
                },
                Singleton<BattleMissionDataManager>.Instance.MaxDamageUnit,
                Singleton<BattleMissionDataManager>.Instance.IsBossDownByUlt);
            }
            else
            {
                //再接続出来なかったのでバトルロビーに戻す
                photonView.RPC("ReconnectRPC", newPlayer, false);
            }
        }
        //戦闘を再開可能でないなら タイトルに戻す判定を発動
        [PunRPC]
        private void ReconnectRPC(bool isPlay)
        {
            // Runs on the rejoining client. Acceptance ends the wait in Start, and refusal
            // retires.
            if (isPlay)
            {
                isSynchronizing = false;
            }
            else
            {
                Retire(true);
            }
        }

        //再接続するプレイヤーのゲーム内情報を同期する
        [PunRPC]
        private void ReconnectSyncTimeRPC(PhotonPlayer newPlayer)
        {
            // Runs on the master. Sends HP, ult charge and buffs for every ally, and HP, buffs,
            // break state and boss gimmicks for every enemy to the rejoining player. Then it syncs
            // the timer and counters.
            foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
            {

                ally.Status.ReconnenctRemainHp(newPlayer);
                (ally as AllyActor).SetChargeUlt(ally.CurrentUltCharge, newPlayer);
                ally.Status.ReconnectionBuff(newPlayer);
            }

            if (PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors().Count > 0)
            {
                foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                {

                    enemy.Status.ReconnenctRemainHp(newPlayer);
                    enemy.Status.ReconnectionBuff(newPlayer);
                    (enemy.Status as EnemyActorStatus).ReconnenctBossBreak();

                    // bossが出現している時
                    if (enemy.Status.ActorType == ActorType.Boss)
                    {
                        // SE,VFXの再生
                        enemy.SetReconnectGimmick(newPlayer);
                    }

                    if (IsRaidBattle && enemy.Status.ActorType == ActorType.Boss)
                    {
                        (enemy.Status as RaidBossActorStatus).ReconnectRemainTotalHP();
                    }
                }
            }

            // ここでクロックの同期を行う
            SyncTimeCount();

            // デスカウントなどを各ユーザーに送信する
            SetReconnectGameData();
        }

        /// <summary>
        /// Finds this account's unit among the resynced actors and makes it the controlled unit. It
        /// returns without changes if none exists, which Start then treats as a failed rejoin.
        /// </summary>
        private void SetupReconnectPlayer()
        {
            // 戦闘復帰中の味方ユニット情報からMyActorを再取得する
            GameObject myActorObj = PhotonSingleton<BattleSyncDataManager>.Instance.GetActorObj(Singleton<UserDataController>.Instance.Id);

            if (myActorObj == null)
            {
                return;
            }

            // Adds the audio listener and takes the unit back from NPC control.
            MyActor = myActorObj.GetComponent<Actor>();
            MyActor.gameObject.AddComponent<CriAtomListener>();
            MyActor.IsNPC = false;

            // ボス行動認識の落下阻止
            MyActor.AI.StopAI();
            // The unit's AI is stopped and all actors rebuilt before inputs, camera, skills and UI
            // are bound to it.
            PhotonSingleton<BattleSyncDataManager>.Instance.RebuildAll();
            AttackInput.SetActor(MyActor);
            EditorMovementInput.SetActor(MyActor);
            MobileMovementInput.SetActor(MyActor);
            PhotonSingleton<CameraManager>.Instance.SetActor(MyActor);

            MyActor.SetUnitCircle();
            (MyActor as AllyActor).ChangePlayerRecastAll();
            Singleton<BattleUIController>.Instance.ResetTargetIcon(MyActor);
            Singleton<BattleUIController>.Instance.SetPlayerCommandCooldownList(MyActor.Status.UnitID);
            Singleton<BattleUIController>.Instance.UpdateGetSoulCrystal();
            Singleton<BattleUIController>.Instance.UpdateGetEngram();
        }

        /// <summary>
        /// Returns false and retires when the room lacks status or quest count or is waiting, in
        /// result or finished. Otherwise the rejoin may continue.
        /// </summary>
        public bool CheckCanReturn()
        {

            object roomStatus = PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)];
            object roomQuestCount = PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)];

            if (roomStatus == null || roomQuestCount == null ||
                (int)roomStatus == (int)RoomStatus.Wait ||
                (int)roomStatus == (int)RoomStatus.Result ||
                (int)roomStatus == (int)RoomStatus.Finish)
            {
                Retire(true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejoin helper. Polls the room status, showing a waiting popup while the master holds
        /// MasterWait, and applies a pending reposition. It retires if this client became master or
        /// the room is no longer in play.
        /// </summary>
        private IEnumerator CheckRoomStatus()
        {
            bool wait = true;

            while (wait)
            {
                Hashtable roomStatusWait = PhotonNetwork.room.customProperties;

                // A rejoining client that finds itself master cannot take over the battle, so it
                // retires.
                if (PhotonNetwork.isMasterClient)
                {
                    Singleton<BattleEffectManager>.Instance.DestroyBattleInReturnPopup();
                    Retire(true);
                    yield break;
                }

                // Consumes the setPosition request from WaveStart: it repositions the unit and
                // hands control back from AI.
                if (setPosition && MyActor != null)
                {
                    SetPlayerPosition();
                    MyActor.IsNPC = false;
                    MyActor.AI.StartAI();
                    setPosition = false;
                }

                // Any status other than MasterWait ends the wait.
                if ((int)roomStatusWait[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != (int)RoomStatus.MasterWait)
                {
                    wait = false;
                }
                else
                {
                    Singleton<BattleEffectManager>.Instance.MakeBattleInReturnPopup();
                }

                yield return Waits.Wait;
            }

            // After the wait, the same room checks as CheckCanReturn decide whether the rejoin
            // continues.
            Singleton<BattleEffectManager>.Instance.DestroyBattleInReturnPopup();
            object roomStatus = PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)];
            object roomQuestCount = PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)];

            if (roomStatus == null || roomQuestCount == null ||
                (int)roomStatus == (int)RoomStatus.Wait ||
                (int)roomStatus == (int)RoomStatus.Result ||
                (int)roomStatus == (int)RoomStatus.Finish)
            {
                Retire(true);
                yield break;
            }
        }
        #endregion

        /// <summary>
        /// Runs wave-start traits for living allies. Each client handles its own units, and the
        /// master also handles units of disconnected users. Nothing runs once the battle has ended.
        /// </summary>
        public void StartWaveTraits(bool isboss)
        {
            ICollection<Actor> Allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();

            if (!IsBattleEnd)
            {
                foreach (Actor ally in Allys)
                {
                    if (!ally.Status.IsAlive)
                    {
                        continue;
                    }

                    //自分が操作しているキャラクターなら
                    //もしくはnpcでも切断しているユーザーのキャラクターならこちらで命令を処理する。
                    //命令を行うのはマスターのみ行います。
                    if (ally.photonView.isMine || (DisconnectUser.Contains(ally.UserID) && PhotonNetwork.isMasterClient))
                    {
                        // isboss tells traits whether this wave has a boss intro.
                        ally.Traits.CheckWaveStart(CurrentWave, isboss);
                    }
                }
            }
        }

        // Boss生成中やリザルト移動準備中などにプレイヤーの増減を加味させないようにRoomのステータスを変更する
        public void SetRoomStatusWait(bool flag)
        {
            // Rejoining clients never write room status.
            if (IsReconnecting)
            {
                return;
            }

            if (PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
            {
                Hashtable waithash = PhotonNetwork.room.customProperties;
                // true writes MasterWait and false writes Play, only from the master and only
                // inside a room.
                RoomStatus roomStatus = flag ? RoomStatus.MasterWait : RoomStatus.Play;
                waithash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = roomStatus;
                PhotonNetwork.room.SetCustomProperties(waithash);
            }
        }

        /// <summary>
        /// Master-side data sent at the end of a rejoin sync: totals, disconnected users, and
        /// per-slot deaths with the heart budget.
        /// </summary>
        private void SetReconnectGameData()
        {
            photonView.RPC("SyncTotalDeathCountRPC", PhotonTargets.All, TotalDeathCount, TotalContinueCount);
            SendDisconnectUserID();
            SendUnitDeathCountAndMaxHeart();
        }

        /// <summary>
        /// One RPC per disconnected user, so every client has the same list.
        /// </summary>
        private void SendDisconnectUserID()
        {
            for (int i = 0; i < DisconnectUser.Count; i++)
            {
                photonView.RPC("SetDisconnectUserRPC", PhotonTargets.All, DisconnectUser[i]);
            }
        }

        /// <summary>
        /// Adds the user once and updates the party display for them.
        /// </summary>
        [PunRPC]
        private void SetDisconnectUserRPC(long userID)
        {
            if (!DisconnectUser.Contains(userID))
            {
                DisconnectUser.Add(userID);
                Singleton<BattleUIController>.Instance.GetConnectPartyIndex(userID);
            }
        }

        /// <summary>
        /// Per-slot deaths 1-4 and the heart budget go to all clients. Arrival also ends the
        /// rejoining client's wait.
        /// </summary>
        private void SendUnitDeathCountAndMaxHeart()
        {
            photonView.RPC("SetReconnectUnitDeathCountAndMaxHeartRPC", PhotonTargets.All, GetUnitDeathCount(1), GetUnitDeathCount(2), GetUnitDeathCount(3), GetUnitDeathCount(4), HeartMax);
        }

        [PunRPC]
        private void SetReconnectUnitDeathCountAndMaxHeartRPC(int death_1, int death_2, int death_3, int death_4, int heartMax)
        {
            SetUnitDeathCount(1, death_1);
            SetUnitDeathCount(2, death_2);
            SetUnitDeathCount(3, death_3);
            SetUnitDeathCount(4, death_4);

            HeartMax = heartMax;
            Singleton<BattleUIController>.Instance.CallenixObj.SetActiveHeart();

            // Lets the rejoining client's Start continue past its wait loop.
            wait = false;
        }

        /// <summary>
        /// 死んだ際のユニット切り替え処理。
        /// </summary>
        public void SwitchPlayerUnit()
        {
            // Gives control to the first living ally in collection order and rebinds input,
            // camera, skills and UI. With nobody alive it shows defeat.
            ICollection<Actor> Allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();

            foreach (Actor ally in Allys)
            {
                if (ally.Status.IsAlive)
                {
                    // The UI swap is told the new and old view IDs before MyActor changes.
                    Singleton<BattleUIController>.Instance.SetChangePlayerUnit(ally.photonView.viewID, MyActor.photonView.viewID);
                    MyActor.IsNPC = true;
                    MyActor.RemoveUnitCircle();
                    MyActor = ally;
                    MyActor.IsNPC = false;
                    MyActor.SetUnitCircle();
                    MyActor.BranchID = 0;
                    MyActor.ResetBrancFireballObj();
                    MyActor.AnimationEventController.InitArbitraryBranchAnimation(0);
                    MyActor.InitChangeTarget();

                    // ミニメンを所定の位置に
                    unitPosition.SetAllyPositionZ();

                    AttackInput.SetActor(MyActor);
                    EditorMovementInput.SetActor(MyActor);
                    MobileMovementInput.SetActor(MyActor);
                    PhotonSingleton<CameraManager>.Instance.SetActor(MyActor);
                    MyUnitID = ally.Status.UnitID;
                    (ally as AllyActor).ChangePlayerRecastAll();
                    Singleton<BattleEffectManager>.Instance.DestoryRangerJobArrow();
                    Singleton<BattleEffectManager>.Instance.ResetRangerJobArrow(MyActor.photonView.viewID);
                    Singleton<BattleUIController>.Instance.ResetTargetIcon(ally);
                    Singleton<BattleUIController>.Instance.SetPlayerCommandCooldownList(ally.Status.UnitID);
                    MyActor.Skill.SetRangerStatus(MyActor.Skill.RangerStatus);
                    Singleton<BattleUIController>.Instance.SetUltSliderValue(ally.photonView.viewID, (int)((float)ally.CurrentUltCharge / (float)ally.UltRecastTime * 100));

                    return;
                }
            }

            // 生きているキャラクターが居ない場合は敗北する
            InLose = true;
            // No ally is alive, so the defeat flow starts directly.
            StartCoroutine("ContinuePop");
        }

        /// <summary>
        /// Photon callback. A client that becomes master records itself as room owner, rebuilds the
        /// room's job list and releases the room wait if nothing holds it. It also re-runs a
        /// pending time-over or wave clear. A client still rejoining retires instead.
        /// </summary>
        private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            if (!IsSoloBattle && PhotonNetwork.player == newMasterClient)
            {
                if (IsReconnecting)
                {
                    Retire(true);
                    return;
                }

                // The room's owner name is set to the new master.
                Hashtable hash = PhotonNetwork.room.customProperties;
                Singleton<MultiPropertyManager>.Instance.SetRoomUserName(hash, newMasterClient.name);

                // MC交代時にも同様の命令を送る（誰かが抜けていたらJobを減らす為
                if (PhotonNetwork.isMasterClient)
                {
                    // Rebuilds the room's job and leader fields from the new master's properties,
                    // then the comma-separated job list.
                    Hashtable roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomJob(PhotonNetwork.room.customProperties, lobbyStr.GetPlayerJob(PhotonNetwork.player.customProperties));
                    roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomJob(PhotonNetwork.room.customProperties, lobbyStr.GetPlayerJob(PhotonNetwork.player.customProperties));
                    roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomLeaderUnit(PhotonNetwork.room.customProperties, (int)lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.player.customProperties));

                    // Player IDs come from the party string in room properties; players no longer
                    // present are skipped.
                    List<int> playerIDs = AddPlayerID();

                    string ResultJobs = string.Empty;

                    for (int i = 0; i < playerIDs.Count; i++)
                    {
                        if (GetPhotonPlayer(playerIDs[i]) == null)
                        {
                            continue;
                        }
                        // Joins each present player's leader unit job ID with commas. Example: job
                        // IDs 2 and 4 give "2,4".
                        if (i == 0)
                        {
                            int unitID = (int)lobbyStr.GetPlayerLeaderUnit(GetPhotonPlayer(playerIDs[i]).customProperties);
                            ResultJobs = CacheManager.UnitMasterData[unitID.ToString()].job_id.ToString();
                        }
                        else
                        {

                            int unitID = (int)lobbyStr.GetPlayerLeaderUnit(GetPhotonPlayer(playerIDs[i]).customProperties);
                            ResultJobs = ResultJobs + "," + CacheManager.UnitMasterData[unitID.ToString()].job_id.ToString();
                        }
                    }
                    roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomJobs(PhotonNetwork.room.customProperties, ResultJobs);
                    PhotonNetwork.room.SetCustomProperties(roomhash);
                }

                // 再接続中にULTで落ちたユーザーがいた場合
                if (PhotonSingleton<UltManager>.Instance.GetCount() == 0 && PhotonNetwork.player.isMasterClient && !PhotonSingleton<BattleManager>.Instance.InUlt && !InLose && InBattle)
                {
                    // Releases MasterWait when no ult is running, the party is not in defeat and
                    // the battle is live.
                    PhotonSingleton<BattleManager>.Instance.SetRoomStatusWait(false);
                }

                // 敗北時・時間切れ時・ウェーブクリア時に切断した結果、ホストが変わった時の
                // 各ポップアップや演出を呼び出す
                if (InTimeOver)
                {
                    // Re-runs time-over or wave clear that the old master may not have finished.
                    TimeOver();
                }

                if (InWaveClear)
                {
                    WaveClear();
                }
            }
        }

        /// <summary>
        /// Parameterless overload of the failed-connect callback. In solo battles outside the
        /// listed quest types, it returns to the title mid-battle or offers a room retry after the
        /// battle has ended.
        /// </summary>
        private void OnFailedToConnectToPhoton()
        {
            if (IsSoloBattle && CurrentQuestData.questType != 1 && CurrentQuestData.questType != 2 && CurrentQuestData.questType != 99 && CurrentQuestData.questType != (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST)
            {
                if (!IsBattleEnd)
                {
                    StopAllCoroutines();
                    Singleton<BattleEffectManager>.Instance.MakeForcedBackTitle();
                }
                else
                {
                    Singleton<BattleEffectManager>.Instance.MakeRetryConnectRoomPopup();
                }
            }
        }
        #region BattleManager Result Update
#pragma warning disable 414
        /// <summary>
        /// Each frame, keeps layer 10 from colliding with layers 12 and 19 while an ult runs in
        /// battle and restores the collisions otherwise. Reading first avoids setting them every
        /// frame. Then it watches for lost connectivity in multiplayer.
        /// </summary>
        void Update()
        {
            if (InUlt && InBattle)
            {
                if (!Physics2D.GetIgnoreLayerCollision(10, 12) || !Physics2D.GetIgnoreLayerCollision(10, 19))
                {
                    Physics2D.IgnoreLayerCollision(10, 12, true);
                    Physics2D.IgnoreLayerCollision(10, 19, true);
                }
            }
            else
            {
                if (Physics2D.GetIgnoreLayerCollision(10, 12) || Physics2D.GetIgnoreLayerCollision(10, 19))
                {
                    Physics2D.IgnoreLayerCollision(10, 12, false);
                    Physics2D.IgnoreLayerCollision(10, 19, false);
                }
            }

            if (IsGachaItemScene)
            {
                return;
            }

            // In online multiplayer, losing device connectivity before the battle ends starts the
            // reload flow once.
            if (!isDisconnected)
            {
                if (!InOver && !IsBattleEnd &&
                    !PhotonNetwork.offlineMode &&
                    !IsSoloBattle
                    && Application.internetReachability == NetworkReachability.NotReachable)
                {
                    isDisconnected = true;
                    StartCoroutine("PhotonFailedConnect");
                    return;
                }
            }
        }

        /// <summary>
        /// Pausing a solo battle saves it when started, outside training and when the user's
        /// Tutorial value is 99, then opens the menu. Pausing an online battle stops its coroutines
        /// (unless ended) and starts the reload flow.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (IsGachaItemScene)
            {
                return;
            }

            if (PhotonNetwork.offlineMode || IsSoloBattle)
            {
                if (pauseStatus)
                {
                    if (IsBattleEnd) return;

                    if (IsBattleStarted && !IsTrainingMode && Singleton<GameDataManager>.Instance.userData.Tutorial == 99)
                    {
                        Singleton<ReturnSoloBattleManager>.Instance.SaveSoloBattleData();
                    }

                    Singleton<BattleUIController>.Instance.BattleMenuObj.OpenMenu();
                }
            }
            else
            {
                if (pauseStatus)
                {
                    // When GameSceneManager reports a recording, a pause is ignored.
                    if (Singleton<GameSceneManager>.Instance.IsRecorded) return;

                    if (!IsBattleEnd)
                    {
                        StopAllCoroutines();
                    }

                    StartCoroutine("PhotonFailedConnect");
                }
            }
        }

        /// <summary>
        /// On quit, a started solo battle is saved (not training or tutorial), and effect assets
        /// are released.
        /// </summary>
        void OnApplicationQuit()
        {
            if (IsGachaItemScene)
            {
                return;
            }

            if (IsSoloBattle && IsBattleStarted && !IsTrainingMode && !Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
            {
                Singleton<ReturnSoloBattleManager>.Instance.SaveSoloBattleData();
            }

            Singleton<BattleMasterDataManager>.Instance.DestroyEffectAssets();
        }
#pragma warning restore 414
        /// <summary>
        /// Leaves Photon and stops battle-side work: the solo tracker, asset loads unless result
        /// assets are loading, and master data coroutines. It waits until the connection is gone,
        /// then offers a reload while the battle is unfinished.
        /// </summary>
        private IEnumerator PhotonFailedConnect()
        {
            PhotonNetwork.Disconnect();
            Singleton<ReturnSoloBattleManager>.Instance.StopBattle();
            if (!IsResultAssetLoading)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
            }
            
            Singleton<BattleMasterDataManager>.Instance.StopAllCoroutines();
            
            while (PhotonNetwork.connectionState == ConnectionState.Connected)
            {
                yield return null;
            }

            if (!IsBattleEnd)
            {
                Singleton<BattleEffectManager>.Instance.MakeReloadBattlePopup();
            }
        }

        /// <summary>
        /// Ends the battle on this client: flags it ended, clears archer aiming, and starts the
        /// retire sequence unless one already ran.
        /// </summary>
        public void Retire(bool isRetire, bool isTimeOver = false, bool IsPopup = true)
        {
            IsBattleEnd = true;
            InBattle = false;

            if (MyActor != null && MyActor.Status.Job == Job.Archer)
            {
                MyActor.IsAiming = false;
            }

            if (!InOver)
            {
                StartCoroutine(RetireCoroutine(isRetire, isTimeOver, IsPopup));
            }
        }
        #region Finish

        /// <summary>
        /// Posts the abandon or lose result for this quest type with zero clear values and per-slot
        /// deaths, then leaves. Solo-type quests go to My Page, and multiplayer quests go to the
        /// lobby or My Page depending on isRetire, event type and room state.
        /// </summary>
        public IEnumerator RetireCoroutine(bool isRetire, bool isTimeOver = false, bool IsPopup = false)
        {
            // Read before the return-battle records are removed, for the event multi query.
            string roomName = Singleton<GameDataManager>.Instance.GetRoomName();
            PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
            Singleton<ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();

            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            string url = string.Empty;

            // 二回目以降はスルー
            if (InOver)
            {
                // A second call does nothing once InOver is set.
                yield break;
            }

            // MCの場合抜ける
            if (!IsSoloBattle && PhotonNetwork.isMasterClient && !isRetire)
            {
                // A master leaving through defeat tries to hand its role back first.
                ReturnMaster();
            }

            // GameOver時の呼出を防ぐため、クエリを叩く前に切断状態とする
            InOver = true;
            // Set before the query so GameOverRPC and disconnect callbacks do not start another
            // end sequence.
            InTimeOver = false;

            if (!isTimeOver)
            {
                Singleton<BattleUIController>.Instance.CountStop();
            }
            else
            {
                // A time-over plays its effect and defeat sound over 4 seconds before the query.
                Singleton<BattleEffectManager>.Instance.PlayTimeOver();
                yield return new WaitForSeconds(2f);

                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.PartyDefeat);

                yield return new WaitForSeconds(2f);
            }

            Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Singleton<BattleUIController>.Instance.UIControllerObj.SetActive(false);

            // All synced battle objects are destroyed before the request.
            PhotonSingleton<BattleSyncDataManager>.Instance.DestroyAll();

            // トレーニングだった場合は各処理を行わず戻す
            if (IsTrainingMode)
            {
                // Training posts nothing and goes straight back.
                Discconect();
                yield break;
            }

            // Result
            switch ((GameDataManager.QuestType)CurrentQuestData.questType)
            {
                case GameDataManager.QuestType.BATTLESTEP:
                    // Members 0-3 in the query are party slots 1-4.
                    QueryParams.Add("members[0][die]", GetUnitDeathCount(1).ToString());
                    QueryParams.Add("members[1][die]", GetUnitDeathCount(2).ToString());
                    QueryParams.Add("members[2][die]", GetUnitDeathCount(3).ToString());
                    QueryParams.Add("members[3][die]", GetUnitDeathCount(4).ToString());
                    QueryParams.Add("dif", CurrentQuestData.difficulty.ToString());
                    QueryParams.Add("sid", CurrentQuestData.questId.ToString());
                    // clear, die and soul are sent as 0 because this is an abandon.
                    QueryParams.Add("clear", "0");
                    QueryParams.Add("die", "0");
                    QueryParams.Add("soul", "0");

                    url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + battleStepUrl;
                    break;
                case GameDataManager.QuestType.QUEST:
                    QueryParams.Add("members[0][die]", GetUnitDeathCount(1).ToString());
                    QueryParams.Add("members[1][die]", GetUnitDeathCount(2).ToString());
                    QueryParams.Add("members[2][die]", GetUnitDeathCount(3).ToString());
                    QueryParams.Add("members[3][die]", GetUnitDeathCount(4).ToString());
                    QueryParams.Add("zid", CurrentQuestData.zoneId.ToString());
                    QueryParams.Add("clear", "0");
                    QueryParams.Add("die", "0");
                    QueryParams.Add("soul", "0");

                    url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + storyUrl;
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    QueryParams.Add("members[0][die]", GetUnitDeathCount(1).ToString());
                    QueryParams.Add("members[1][die]", GetUnitDeathCount(2).ToString());
                    QueryParams.Add("members[2][die]", GetUnitDeathCount(3).ToString());
                    QueryParams.Add("members[3][die]", GetUnitDeathCount(4).ToString());
                    QueryParams.Add("qid", CurrentQuestData.questId.ToString());
                    QueryParams.Add("clear", "0");
                    QueryParams.Add("die", "0");
                    QueryParams.Add("soul", "0");
                    // pidx carries the host index from quest data.
                    QueryParams.Add("pidx", CurrentQuestData.hostIndex.ToString());

                    url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + multiUrl;
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    QueryParams.Add("members[0][die]", GetUnitDeathCount(1).ToString());
                    QueryParams.Add("members[1][die]", GetUnitDeathCount(2).ToString());
                    QueryParams.Add("members[2][die]", GetUnitDeathCount(3).ToString());
                    QueryParams.Add("members[3][die]", GetUnitDeathCount(4).ToString());

                    // Event multi results include the room name read at the top.
                    QueryParams.Add("room_name", roomName);

                    if (!IsRaidBattle)
                    {
                        if (CurrentQuestData.eventType == 2000)
                        {
                            QueryParams.Add("qid", CurrentQuestData.questId.ToString());
                            QueryParams.Add("eid", CurrentQuestData.difficulty.ToString());
                        }
                        else
                        {
                            QueryParams.Add("qid", CurrentQuestData.difficulty.ToString());
                            QueryParams.Add("eid", CurrentQuestData.questId.ToString());
                        }

                        QueryParams.Add("clear", "0");
                        QueryParams.Add("die", "0");
                        QueryParams.Add("soul", "0");
                        QueryParams.Add("pidx", CurrentQuestData.hostIndex.ToString());

                        url = (CurrentQuestData.eventType == 2000) ? Singleton<GameDataManager>.Instance.GetServerProgramPath() + GuildRaidResultUrl : Singleton<GameDataManager>.Instance.GetServerProgramPath() + eventUrl;
                    }
                    else
                    {
                        QueryParams.Add("qid", CurrentQuestData.difficulty.ToString());
                        QueryParams.Add("eid", CurrentQuestData.questId.ToString());
                        QueryParams.Add("clear", "0");
                        QueryParams.Add("die", "0");
                        QueryParams.Add("soul", "0");
                        QueryParams.Add("pidx", CurrentQuestData.hostIndex.ToString());
                        // Raid retires send retire=1, the raid instance ID and zero damage for
                        // every part present at raid start.
                        QueryParams.Add("retire", "1");
                        QueryParams.Add("instance_id", Singleton<BattleConnectData>.Instance.raidInstanceId.ToString());

                        // 破壊可能部位
                        foreach (KeyValuePair<int, long> partsDamage in StartRaidBossHealth)
                        {
                            QueryParams.Add("parts_damage[" + partsDamage.Key + "]", "0");
                        }

                        url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + raidResultUrl;
                    }
                    break;
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    QueryParams.Add("members[0][die]", GetUnitDeathCount(1).ToString());
                    QueryParams.Add("members[1][die]", GetUnitDeathCount(2).ToString());
                    QueryParams.Add("members[2][die]", GetUnitDeathCount(3).ToString());
                    QueryParams.Add("members[3][die]", GetUnitDeathCount(4).ToString());
                    QueryParams.Add("zid", CurrentQuestData.questId.ToString());
                    QueryParams.Add("clear", "0");
                    QueryParams.Add("die", "0");
                    QueryParams.Add("soul", "0");
                    QueryParams.Add("area_id", CurrentQuestData.areaId.ToString());
                    QueryParams.Add("difficulty", CurrentQuestData.zoneId.ToString());

                    url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + soloExpUrl;
                    break;
                default:
                    break;
            }

            // Solo battles report job tutorials: "2" when watched and "1" when only shown, or
            // watch_job=0 when none were shown, plus whether the first player death happened.
            if (IsSoloBattle)
            {
                List<Job> jobPop = Singleton<BattleUIController>.Instance.GetJobPopupList();

                if (0 < jobPop.Count)
                {
                    for (int i = 0; i < jobPop.Count; i++)
                    {
                        string isTutorial = (Singleton<BattleUIController>.Instance.GetJobTutorial(jobPop[i])) ? "2" : "1";
                        QueryParams.Add("watch_job[" + (int)jobPop[i] + "]", isTutorial);
                    }
                }
                else
                {
                    QueryParams.Add("watch_job", "0");
                }

                if (Singleton<BattleUIController>.Instance.GetfirstPlayerDie())
                {
                    QueryParams.Add("change_tuto", "1");
                }
                else
                {
                    QueryParams.Add("change_tuto", "0");
                }
            }

            // Rare kill is sent as "1" or "0"; mission fields are added by
            // BattleMissionDataManager.
            QueryParams.Add("rare_monster_num", (PhotonSingleton<BattleManager>.Instance.IsRareEnemyKilled) ? "1" : "0");
            Singleton<BattleMissionDataManager>.Instance.SetQuery(QueryParams);
            QueryParams.Add("broken_parts", "0");
            QueryParams.Add("current_wave", CurrentWave.ToString());

            // The response is disposed when the block exits.
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(url, QueryParams, true))
            {
                while (!nr.IsDone)
                {
                    yield return null;
                }

                // On error the coroutine stops without changing scene.
                if (nr.Error != null)
                {
                    yield break;
                }

                Singleton<GameUIManager>.Instance.Canvas.SetActive(true);

                switch ((GameDataManager.QuestType)CurrentQuestData.questType)
                {
                    case GameDataManager.QuestType.QUEST:
                    case GameDataManager.QuestType.BATTLESTEP:
                    case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                        // After a defeat, solo-type quests show the lose popup, which disconnects
                        // on close; otherwise they disconnect now.
                        if (InLose)
                        {
                            Singleton<BattleUIController>.Instance.CreateLosePOP(Discconect);
                        }
                        else
                        {
                            Discconect();
                        }
                        break;
                    // マルチの場合はクエリを叩いた後結果画面に移動する
                    case GameDataManager.QuestType.MULTIQUEST:
                    case GameDataManager.QuestType.EVENTMULTIQUEST:
                        if (isRetire)
                        {

                            // A retiring player leaves Photon and goes to My Page, with or without
                            // the forced-back popup.
                            if (IsPopup)
                            {
                                PhotonNetwork.isMessageQueueRunning = false;
                                PhotonNetwork.Disconnect();
                                Singleton<BattleEffectManager>.Instance.MakeForcedBackMypage(false, true);
                            }
                            else
                            {
                                Discconect();
                            }
                        }
                        else if (CurrentQuestData.eventType == 5)
                        {
                            // eventType 5 shows the lose popup before leaving.
                            Singleton<BattleUIController>.Instance.CreateLosePOP(Discconect);
                        }
                        else
                        {
                            // 部屋が落ちているならエラーポップのみ表示
                            if (!PhotonNetwork.inRoom)
                            {
                                //マイページ戻った後エラー表示下へ
                                if (IsPopup)
                                {
                                    // With the room gone, the player goes to My Page, with the
                                    // error popup when IsPopup is set.
                                    Singleton<BattleEffectManager>.Instance.MakeForcedBackMypage(false, true);
                                }
                                else
                                {
                                    GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
                                }
                            }
                            else
                            {
                                // Still in the room: marks this player's result as done, resets
                                // the phase to None, then returns to the battle lobby.
                                Hashtable hash = PhotonNetwork.player.customProperties;
                                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.RESULT_END)] = "1";
                                hash["P"] = PlayerPhase.None;
                                PhotonNetwork.player.SetCustomProperties(hash);

                                StartCoroutine(WaitBackBattleLobby());
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Stops the message queue, leaves Photon and loads the unit scene in training or My Page
        /// otherwise.
        /// </summary>
        private void Discconect()
        {
            PhotonNetwork.isMessageQueueRunning = false;
            PhotonNetwork.Disconnect();

            if (IsTrainingMode)
            {
                GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.UnitV2);
            }
            else
            {
                GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
            }
        }

        /// <summary>
        /// Waits a frame before changing scene, so the player property update goes out first.
        /// </summary>
        public IEnumerator WaitBackBattleLobby()
        {
            // 解散時に参加人数がバグるため、誰かが抜けたと認識して人数を調整する処理を送ってから切断する
            yield return null;
            StartCoroutine(ChangeScene());
        }

        /// <summary>
        /// Fades out and picks a destination: for solo, My Page, the multi lobby or a new solo room
        /// by quest flags; for multiplayer, the battle lobby while in a room, otherwise My Page.
        /// After a defeat the choice waits for the lose popup to close.
        /// </summary>
        private IEnumerator ChangeScene()
        {
            PhotonNetwork.isMessageQueueRunning = false;
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(true, Singleton<BattleUIController>.Instance.FadeoutImage, Color.black));

            if (InLose)
            {
                Singleton<BattleUIController>.Instance.CreateLosePOP(() =>
                {
                    if (IsSoloBattle)
                    {
                        if (CurrentQuestData.single_multi == 1)
                        {
                            if (CurrentQuestData.mypage_flag == 1)
                            {
                                PhotonNetwork.Disconnect();
                                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                            }
                            else
                            {
                                if (CurrentQuestData.battle_tower_flag == 1)
                                {
                                    // Multi-lobby returns store the quest ID under BattleTowerFlag
                                    // when the tower flag is set, else 0.
                                    PlayerPrefs.SetInt("BattleTowerFlag", CurrentQuestData.questId);
                                }
                                else
                                {
                                    PlayerPrefs.SetInt("BattleTowerFlag", 0);
                                }
                                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
                            }
                        }
                        else
                        {
                            // Solo battles of multiplayer quests create a private room to return
                            // to the battle lobby.
                            SolobattleJoinRoom();
                        }
                    }
                    else if (PhotonNetwork.room != null)
                    {
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);

                    }
                    else
                    {
                        Singleton<BattleEffectManager>.Instance.MakeForcedBackMypage(false, true);
                    }
                });
            }
            else
            {
                if (IsSoloBattle)
                {
                    if (CurrentQuestData.single_multi == 1)
                    {
                        if (CurrentQuestData.mypage_flag == 1)
                        {
                            PhotonNetwork.Disconnect();
                            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                        }
                        else
                        {
                            if (CurrentQuestData.battle_tower_flag == 1)
                            {
                                PlayerPrefs.SetInt("BattleTowerFlag", CurrentQuestData.questId);
                            }
                            else
                            {
                                PlayerPrefs.SetInt("BattleTowerFlag", 0);
                            }
                            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
                        }
                    }
                    else
                    {
                        SolobattleJoinRoom();
                    }
                }
                else if (PhotonNetwork.room != null)
                {
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
                }
                else
                {
                    Singleton<BattleEffectManager>.Instance.MakeForcedBackMypage(false, true);
                }
            }
        }

        public void SolobattleJoinRoom()
        {
            // Any earlier attempt is stopped, so only one room creation runs.
            StopCoroutine("JoinRoomCoroutine");
            StartCoroutine("JoinRoomCoroutine", ReturnSoloBattleData);
        }

        /// <summary>
        /// Connects, waits for the lobby, publishes the saved party, creates a hidden closed
        /// four-player room from the saved settings, waits to enter it and loads the battle lobby.
        /// joinRoom stays true while it runs.
        /// </summary>
        public IEnumerator JoinRoomCoroutine(ReturnSoloBattleManager.ReturnSoloBattleData data)
        {
            joinRoom = true;

            PhotonSingleton<PhotonManager>.Instance.Connect();

            while (!PhotonNetwork.insideLobby)
            {
                yield return null;
            }

            long[] uniqueIDs = new long[]
            {
            data.UnitUniqueID1,
            data.UnitUniqueID2,
            data.UnitUniqueID3,
            data.UnitUniqueID4
            };
            PhotonNetwork.player.SetCustomProperties(Singleton<MultiPropertyManager>.Instance.ReturnBattleSetPlayerHash(uniqueIDs));
            RoomOptions roomOption = new RoomOptions();
            roomOption.isVisible = false;
            roomOption.isOpen = false;
            roomOption.maxPlayers = 4;
            roomOption.customRoomProperties = Singleton<MultiPropertyManager>.Instance.ReturnBattleSetRoomHash(data.RoomName, data.RoomPassward, data.LimitRank, data.LimitRankSwitch, data.LeaderUnitUniqueID, data.QuestCount);
            roomOption.customRoomPropertiesForLobby = Singleton<MultiPropertyManager>.Instance.SetRoomString();

            long unixTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
            // Room name is the user ID followed by the current Unix time.
            PhotonNetwork.CreateRoom(Singleton<UserDataController>.Instance.Id.ToString() + unixTime.ToString(), roomOption, TypedLobby.Default);

            while (!PhotonNetwork.inRoom)
            {
                yield return null;
            }

            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
            joinRoom = false;
        }
        #endregion

        /// <summary>
        /// Sends a quick-chat balloon for the controlled unit to all clients, while in battle only.
        /// </summary>
        public void QuickChatBalloon(int texnum)
        {
            if (InBattle)
            {
                photonView.RPC("QuickChatBalloonRPC", PhotonTargets.All, PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID, texnum);
            }
        }

        [PunRPC]
        public void QuickChatBalloonRPC(int viewID, int texnum)
        {
            Singleton<BattleUIController>.Instance.QuickChatInstance(viewID, texnum);
        }

        /// <summary>
        /// Waits until at least one second after the last charged input and until MyActor can act,
        /// then turns on auto mode and the unit's AI.
        /// </summary>
        private IEnumerator OnAutoBattle()
        {
            while (LastControlTime + 1 > Time.time || !MyActor.CanAction())
            {
                yield return Waits.Wait;
            }
            IsAutoMode = true;
            MyActor.AI.StartAI();
        }

        /// <summary>
        /// Stops the auto wait if it was started by name, turns auto off and stops the unit's AI.
        /// </summary>
        public void OffAutoBattle()
        {
            StopCoroutine("OnAutoBattle");
            IsAutoMode = false;
            if (MyActor != null)
            {
                MyActor.AI.StopAI();
            }
        }
        #region Userのマルチ情報を見直すコード
        /// <summary>
        /// Photon callback; refreshes the room's job list on the master.
        /// </summary>
        void OnPhotonPlayerConnected(PhotonPlayer player)
        {
            SetRoomPlarerData();
        }

        /// <summary>
        /// Photon callback. Records the leaver as disconnected, updates party and loading UI and
        /// gives their unit to NPC control. A player who had not reached Play yet is stored for a
        /// master-side spawn.
        /// </summary>
        void OnPhotonPlayerDisconnected(PhotonPlayer player)
        {
            // プレイヤー情報を更新
            SetRoomPlarerData();
            // The account ID comes from the departing player's properties.
            long userId = (long)player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)];

            // パーティー情報の更新
            Singleton<BattleUIController>.Instance.GetConnectPartyIndex(userId);

            // ロード情報の更新（ライダーから抜けた時にロードのバーが止まってしまうため）
            Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingUserDisconnect(userId);

            // ロード情報からも書き換わらないように、メッセージをキューに追加して、対処
            if (!DisconnectUser.Contains(userId))
            {
                // Added once, with a notice and owner change on the first disconnect.
                DisconnectUser.Add(userId);

                Singleton<BattleUIController>.Instance.SetTelopInfoText(player.name + "さんの通信が切断されました");

                // 放置が発生したらMCをNPCに持たせる
                Singleton<BattleUIController>.Instance.ChangeUnitOwner();
            }

            // 初回ロード中の通信切断に対処
            if ((int)PhotonNetwork.player.customProperties["P"] == (int)PlayerPhase.Play)
            {
                // Once this client is in Play, leavers' units already exist, so no spawn record is
                // needed.
                return;
            }

            DisconnectedUserData userData = new DisconnectedUserData();
            userData.UserID = (long)player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)];
            // Matches the leaver to quest slots 1-4 to get their unit and slot. Unknown users are
            // ignored.
            if (userData.UserID == CurrentQuestData.userId1)
            {
                userData.UnitID = CurrentQuestData.unitId1;
                userData.PlayerNum = 1;
            }
            else if (userData.UserID == CurrentQuestData.userId2)
            {
                userData.UnitID = CurrentQuestData.unitId2;
                userData.PlayerNum = 2;
            }
            else if (userData.UserID == CurrentQuestData.userId3)
            {
                userData.UnitID = CurrentQuestData.unitId3;
                userData.PlayerNum = 3;
            }
            else if (userData.UserID == CurrentQuestData.userId4)
            {
                userData.UnitID = CurrentQuestData.unitId4;
                userData.PlayerNum = 4;
            }
            else
            {
                return;
            }

            disconnectedUsers.Add(userData);
        }

        // 共通処理　プレイヤー内を再取得したときにJobの再登録
        private void SetRoomPlarerData()
        {
            // Master-only. Rebuilds the room's job and leader fields and the comma-separated job
            // list from players present, then releases the room wait if nothing holds it.
            if (PhotonNetwork.isMasterClient)
            {
                ExitGames.Client.Photon.Hashtable roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomJob(PhotonNetwork.room.customProperties, lobbyStr.GetPlayerJob(PhotonNetwork.player.customProperties));
                roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomJob(PhotonNetwork.room.customProperties, lobbyStr.GetPlayerJob(PhotonNetwork.player.customProperties));
                roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomLeaderUnit(PhotonNetwork.room.customProperties, (int)lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.player.customProperties));

                List<int> playerIDs = AddPlayerID();

                string ResultJobs = string.Empty;

                for (int i = 0; i < playerIDs.Count; i++)
                {
                    if (GetPhotonPlayer(playerIDs[i]) == null)
                    {
                        continue;
                    }
                    if (i == 0)
                    {
                        int unitID = (int)lobbyStr.GetPlayerLeaderUnit(GetPhotonPlayer(playerIDs[i]).customProperties);
                        ResultJobs = CacheManager.UnitMasterData[unitID.ToString()].job_id.ToString();
                    }
                    else
                    {

                        int unitID = (int)lobbyStr.GetPlayerLeaderUnit(GetPhotonPlayer(playerIDs[i]).customProperties);
                        ResultJobs = ResultJobs + "," + CacheManager.UnitMasterData[unitID.ToString()].job_id.ToString();
                    }
                }

                roomhash = Singleton<MultiPropertyManager>.Instance.SetRoomJobs(PhotonNetwork.room.customProperties, ResultJobs);
                PhotonNetwork.room.SetCustomProperties(roomhash);

                // マスタークラスが受けているものの中でULT実行中かチェック
                if (PhotonSingleton<UltManager>.Instance.GetCount() == 0 && PhotonNetwork.isMasterClient && !PhotonSingleton<BattleManager>.Instance.InUlt && !InLose && InBattle)
                {
                    SetRoomStatusWait(false);
                }
            }
        }

        /// <summary>
        /// Parses the room's party string into player IDs, skipping empty entries. Example: "3,5,,"
        /// gives [3, 5]. With no room it returns an empty list.
        /// </summary>
        public List<int> AddPlayerID()
        {
            List<int> PlayerList = new List<int>();

            if (PhotonNetwork.room == null)
            {
                return PlayerList;
            }
            // プレイヤー人数を参照しようとするとおちる人がいるので文字列検査を行う
            string partyId = lobbyStr.GetRoomPartyInfomation(PhotonNetwork.room.customProperties);

            for (int i = 0; i < partyId.Split(',').Length; i++)
            {
                if (partyId.Split(',')[i] != string.Empty && partyId.Split(',')[i] != null)
                {
                    PlayerList.Add(ZalviNixExtensions.ToInt32(partyId.Split(',')[i]));
                }
            }

            return PlayerList;
        }

        // IDからPhotonPlayerを取得する
        public PhotonPlayer GetPhotonPlayer(int id)
        {
            // Linear search of the room's player list; null when no player has this ID.
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                if (id == player.ID)
                {
                    return player;
                }
            }
            return null;
        }

        /// <summary>
        /// UIなどの初期化処理。マスターはここで現在のユニットの情報の記録をする。
        /// </summary>
        /// <param name="player">UI.</param>
        [PunRPC]
        private void ConnectCallPlayer(PhotonPlayer player)
        {
            // Runs on all clients when a player rejoins. Others get a notice and the unit's return
            // animation, the leaver list is updated, and the master resyncs ult charge and sets
            // the returning units idle.
            long userId = (long)player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)];

            // 自分以外の場合プレイヤー名共有
            if (PhotonNetwork.player != player)
            {
                Singleton<BattleUIController>.Instance.SetTelopInfoText(player.name + "さんがバトルに復帰しました");

                // 味方アニメの開始
                PhotonSingleton<BattleSyncDataManager>.Instance.ConnectUnitAnimation(player);
            }

            // false marks the user as connected again in the party display.
            Singleton<BattleUIController>.Instance.GetConnectPartyIndex(userId, false);

            // Disconnectリスト操作
            if (DisconnectUser.Contains(userId))
            {
                // Taking the user off the disconnected list stops the master from driving their
                // units.
                DisconnectUser.Remove(userId);

                // 復帰したらアイコンを復活させる
                Singleton<BattleUIController>.Instance.ChangeUnitOwner();
            }

            // 全プレイヤーに対して再接続したプレイヤーのUlt値を同期する
            if (PhotonNetwork.isMasterClient)
            {
                // Sends each ally's ult charge to the returning player.
                foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                {
                    (ally as AllyActor).SetChargeUlt(ally.CurrentUltCharge, player);
                }
                PhotonSingleton<BattleSyncDataManager>.Instance.ReconnectPlayerIdle(userId.ToString());
            }
        }

        /// <summary>
        /// Before the battle begins, marks quest party members missing from the room as
        /// disconnected and shows a notice for each. Solo and a full room return early.
        /// </summary>
        private void SearchDisconnectUser()
        {
            if (PlayerCount == 1)
            {
                return;
            }

            List<long> userList = new List<long>();
            long userID = 0;

            // 初回接続時なら抜ける
            if (PlayerCount == (DisconnectUser.Count + PhotonNetwork.otherPlayers.Length + 1))
            {
                // Example: a party of 4 with 1 known disconnect and 2 others in the room gives 1 +
                // 2 + 1 = 4, so nothing is missing.
                return;
            }

            // クエストな情報があったら
            // 自分を除くメンバーをリストに入れる
            if (CurrentQuestData.player1 != 0)
            {
                // Collects every non-empty quest slot, including this user, who is never among
                // otherPlayers.
                userList.Add(CurrentQuestData.player1);
            }

            if (CurrentQuestData.player2 != 0)
            {
                userList.Add(CurrentQuestData.player2);
            }

            if (CurrentQuestData.player3 != 0)
            {
                userList.Add(CurrentQuestData.player3);
            }

            if (CurrentQuestData.player4 != 0)
            {
                userList.Add(CurrentQuestData.player4);
            }

            // 自分以外の参加者を確認して、リストから外していく
            for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
            {
                userID = (long)PhotonNetwork.otherPlayers[i].customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)];

                // Removing present players leaves the absent ones, plus this user.
                userList.Remove(userID);
            }

            // 自分を除く参加者達で、リストに残っている人を切断リストに入れる
            for (int i = 0; i < userList.Count; i++)
            {
                if (!DisconnectUser.Contains(userList[i]))
                {
                    // Each absent user is added once and announced under their slot's player name.
                    DisconnectUser.Add(userList[i]);

                    if (CurrentQuestData.player1 == userList[i])
                    {
                        Singleton<BattleUIController>.Instance.SetTelopInfoText(PhotonSingleton<BattleSyncDataManager>.Instance.GetPlayerName(0) + "さんの通信が切断されました");
                    }
                    if (CurrentQuestData.player2 == userList[i])
                    {
                        Singleton<BattleUIController>.Instance.SetTelopInfoText(PhotonSingleton<BattleSyncDataManager>.Instance.GetPlayerName(1) + "さんの通信が切断されました");
                    }
                    if (CurrentQuestData.player3 == userList[i])
                    {
                        Singleton<BattleUIController>.Instance.SetTelopInfoText(PhotonSingleton<BattleSyncDataManager>.Instance.GetPlayerName(2) + "さんの通信が切断されました");
                    }
                    if (CurrentQuestData.player4 == userList[i])
                    {
                        Singleton<BattleUIController>.Instance.SetTelopInfoText(PhotonSingleton<BattleSyncDataManager>.Instance.GetPlayerName(3) + "さんの通信が切断されました");
                    }
                }
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
