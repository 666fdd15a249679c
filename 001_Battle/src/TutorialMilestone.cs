public enum TutorialMilestone
{
	Tutorial18 = (int)TutorialController.TutorialType.MYPAGE_2
}
