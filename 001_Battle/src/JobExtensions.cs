public static class JobExtensions
{
	// ジョブは2つずつカテゴリ(1〜5)に属する
	public static JOB_CATEGORY GetJobCategory(this Job job)
	{
		// Example: Thief (2) gives 3 / 2 = 1. None gives 0, and Lancer (11) gives 6.
		return (JOB_CATEGORY)(((int)job + 1) / 2);
	}
}
