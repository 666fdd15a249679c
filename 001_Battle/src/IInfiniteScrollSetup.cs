using UnityEngine;

/// <summary>
/// Components on the same object as InfiniteScroll get OnPostSetupItems once Setup has created the
/// item copies.
/// </summary>
public interface IInfiniteScrollSetup
{
	void OnPostSetupItems();
	void OnUpdateItem(int itemCount, GameObject obj);
}
