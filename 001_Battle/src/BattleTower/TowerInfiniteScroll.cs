namespace BattleTower
{
	public class TowerInfiniteScroll : InfiniteScroll
	{
	}
}
