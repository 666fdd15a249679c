/*
 * Shows the player's owned awakening items as a paged grid inside a popup, with up to 32 cells per
 * page. Start gathers the items with a positive count into itemData once. PageUpdate then rebuilds
 * the cells for a page, destroying the previous page's cells first. The Next and Prev buttons step
 * through pages. The cancel button and the back-button handler both wait for the close animation
 * and then destroy the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using System;
using System.Linq;

public class AwakeItemListController : ScrollVirtualObjLineUpBase
{
	public Transform Parent;
	/// <summary>
	/// Number of cells created before PageUpdate yields a frame. Start raises a value of 0 to 1.
	/// </summary>
	public uint createNum = 8;
	public Button CancelBtn;

	public GameObject Content;
	public GameObject ListObject;
	public PopupObjects pObj;
	public GameObject EmptyText;

	public Text NowPage;
	public Text MaxPage;
	public Button NextButton;
	public Button PrevButton;
	private int nowPage = 1;
	private int maxPage = 1;
	private int maxChild = 32; //一ページあたりの最大表示数

	private bool isRunning = false;

	List<UserAwakeItemData> itemData = new List<UserAwakeItemData>();
	List<GameObject> objList = new List<GameObject>();

    public void Start()
	{
		if(createNum <=0)
		{
			createNum = 1;
		}

		//リストの数を取得し、一回に表示されるページ数を指定
        nowPage = 1;
        NowPage.text = nowPage.ToString();
        PrevButton.interactable = false;
        PrevButton.GetComponent<Animator>().Play("Disabled");
        NextButton.interactable = false;
        NextButton.GetComponent<Animator>().Play("Disabled");

        MakeList();

		// Builds page 1 only after MakeList, so the page count reflects the filtered list.
		StartCoroutine("PageUpdate",1);
		
		Content.GetComponent<RectTransform>().position = Vector3.zero;

		//CancelButton
		CancelBtn.OnClickAsObservable().
			Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
			Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					// The cancel path calls DeleteLastEvent before destroying the popup; the
					// back-button path below does not.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Destroy(this.gameObject);
				});
			}
			).AddTo(this);

		NextButton.OnClickAsObservable().
			Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
			Subscribe(_ =>
			{
				// Ignored on the last page, where PageUpdate has also made this button
				// non-interactable.
				if (nowPage >= maxPage) return;
				StartCoroutine("PageUpdate", nowPage + 1);
			}).AddTo(this);

		PrevButton.OnClickAsObservable().
			Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
			Subscribe(_ =>
			{
				if (nowPage <= 1) return;
				StartCoroutine("PageUpdate", nowPage - 1);
			}).AddTo(this);


		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(this.gameObject);
			});
		});


	}

    private void MakeList()
    {
        itemData.Clear();

        Dictionary<int, UserAwakeItemData> dict = Singleton<GameDataManager>.Instance.userItemData.AwakeItemData;
        // When the dictionary has no entries, the empty text shows and itemData stays empty.
        // Entries with a count of zero or less are skipped below, but the empty text stays hidden
        // even if every entry is skipped.
        if (dict.Count <= 0)
        {
            EmptyText.SetActive(true);
            return;
        }
        EmptyText.SetActive(false);

        foreach (UserAwakeItemData data in dict.Values)
        {
            if (data.num <= 0)
            {
                continue;
            }
            itemData.Add(data);
        }
    }

    private IEnumerator PageUpdate(int page)
    {
        // A page request made while another rebuild is still yielding is dropped, not queued.
        if (isRunning) yield break;
        isRunning = true;

        nowPage = page;
        // Ceiling division. For example, 70 items give 70/32 = 2, plus 1 for the remainder of 6,
        // so 3 pages. Zero items give 0, which is raised to 1 below.
        maxPage = (itemData.Count / maxChild) + ((itemData.Count % maxChild == 0) ? 0 : 1);
        if (maxPage <= 0) maxPage = 1;

        NowPage.text = nowPage.ToString();
        MaxPage.text = maxPage.ToString();
        PrevButton.interactable = (nowPage > 1);
        if(PrevButton.interactable == false)
        {
            PrevButton.GetComponent<Animator>().Play("Disabled");
        }
        NextButton.interactable = (nowPage < maxPage);
        if(NextButton.interactable == false)
        {
            NextButton.GetComponent<Animator>().Play("Disabled");
        }

        int instanceCnt = 0;
        // Page 3 starts at index 64 and covers indices up to 95.
        int startNum = (page - 1) * maxChild;

        DestroyItemData();

        for (int i = startNum; i < startNum + maxChild; i++)
        {
            if (itemData.Count <= i)
                break;

            // Because the test is greater-than, createNum + 1 cells are built between yields. With
            // createNum 8, nine cells are built per frame.
            if (instanceCnt > createNum)
            {
                yield return 0;
                instanceCnt = 0;
            }

            GameObject obj = UnityEngine.Object.Instantiate(ListObject) as GameObject;
            obj.transform.SetParent(Content.transform);

            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            rt.sizeDelta = Vector2.zero;

            AwakeItemIconController com = obj.GetComponent<AwakeItemIconController>();
            com.Parent = Parent;
            com.Init(itemData[i]);
            objList.Add(obj);

            instanceCnt++;
        }

        isRunning = false;
    }

    void DestroyItemData()
    {
        // Only the cell objects are destroyed; itemData is kept for later pages.
        if (itemData != null)
        {
            foreach (GameObject go in objList)
            {
                Destroy(go);
            }
            objList.Clear();
        }

    }
}
