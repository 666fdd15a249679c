/// <summary>
/// Unit animation ids in three ranges: battle motions 0 to 28, emotes from 1001, and beam motions
/// from 5000.
/// </summary>
public enum UnitAnimName
{
	None,
	Walk,
	Run,
	GroundDamageIn,
	GroundDamageOut,
	AirDamageIn,
	AirDamageJoint,
	AirDamageOut,
	Kirimomi,
	Daisharin,
	Float,
	Landing,
	GroundPassive,
	AirPassive,
	Bound,
	Down,
	Fall,
	Step,
	Backstep,
	Summoned,
	Paralysis,
	Idle,
	Action,
	SpecialAction,
	JobAction,
	Ult,
	CastIn,
	CastLoop,
	WeaponSkill,
	/// <summary>
	/// Emotes count up from here to KneelingDownOnTheGround at 1033.
	/// </summary>
	Appeal = 1001,
	DieOnce,
	Rejoice,
	GutsPose,
	JidandaAngry,
	StretchAngry,
	HandOnHipAngry,
	Orz,
	Surprised,
	Smile,
	ExcitingLaugh,
	ModestLaugh,
	ShakeTheHand,
	ArmsFolded,
	ShakeTheNeck,
	Sit,
	Bow,
	Cly,
	FightingPose,
	Whine,
	Humility,
	Question,
	Stagger,
	Flash,
	FeelSad,
	Heart,
	Silence,
	Gakuburu,
	Applause,
	Peal,
	Dance_One,
	Dance_Second,
	KneelingDownOnTheGround,
	/// <summary>
	/// ChargeBeamLoop and FireBeam follow as 5001 and 5002.
	/// </summary>
	ChargeBeamStart = 5000,
	ChargeBeamLoop,
	FireBeam
}
