/*
 * Skill animation stages: In, Loop, Hit and Destroy.
 */
namespace Battle
{
	public enum SkillAnimationType
	{
		In,
		Loop,
		Hit,
		Destroy
	}
}
