/*
 * Base for a virtualized grid on a ScrollRect: only maxImageNum objects exist, laid out MaxLineNum
 * per row, and they are reused as the content scrolls. Subclasses supply the data through the
 * virtual hooks GetDataCount, SetData, SetController, GetStartIndex and GetImagePre. InstanceImage
 * or InstanceImageAccesory sizes the content, picks the first visible item and creates the objects
 * over several fixed updates. Once instanceflag is set, ImageUpdate lets UpdateObjList count the
 * objects pushed past the band and move them to the opposite end with new data indices. minNum and
 * maxNum bound the indices currently shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;


public class ScrollVirtualObjLineUpBase : MonoBehaviourCustom
{
    [Serializable]
    public class Plus : UnityEvent<int> { }

    [Serializable]
    public class Minus : UnityEvent<int> { }


    /// <summary>
    /// Scroll offset used by the next build instead of the default top position, once it has been
    /// set through ContentPosition.
    /// </summary>
    protected Vector3 contentPosition;
    /// <summary>
    /// minNum and maxNum are the data indices of the first and last live objects, and objectList
    /// holds those objects in that order.
    /// </summary>
    protected int minNum = 0;
    protected int maxNum = 0;
    /// <summary>
    /// Set only when a build finishes, so recycling does not start while objects are still being
    /// created.
    /// </summary>
    protected bool instanceflag = false;
    protected List<GameObject> objectList = new List<GameObject>();
    protected Vector3 ContentPosition
    {
        set
        {
            contentPosition = value;
            positionSet = true;
        }
    }

    public Vector2 ImageSize;
    public Vector2 Offset;
    public int MaxLineNum;
    /// <summary>
    /// Number of objects created and recycled, not the number of data items.
    /// </summary>
    public int maxImageNum;

    public ScrollRect Scroll;
    public RectTransform PanelSize;
    public GameObject ImagePre;
    public GameObject ImagePreV2;

    public Minus OnMinus;
    public Plus OnPlus;
    public bool isImageV2 = false;
    public bool isPosZero = false;
    private bool positionSet = false;

    public virtual IEnumerator InstanceImage()
    {

        instanceflag = false;
        RectTransform panel = Scroll.content;
        // Height is rows times ImageSize.y plus Offset.y, with rows rounded up: 10 items at 3 per
        // row give (9 / 3) + 1 = 4 rows, and an empty list still gives one row because -1 / 3
        // truncates to 0.
        panel.sizeDelta = new Vector2(PanelSize.sizeDelta.x, (((GetDataCount()-1) / MaxLineNum) + 1) * ImageSize.y + Offset.y);

		if (panel.sizeDelta.y < PanelSize.sizeDelta.y)
		{
			panel.sizeDelta = new Vector2(PanelSize.sizeDelta.x, PanelSize.sizeDelta.y);
		}

        if (positionSet)
        {
            panel.localPosition = contentPosition;
        }
        else
        {
            // The default puts the content's top edge at the viewport's top: content 440 high in a
            // 200-high viewport gives y = -220 + 100 = -120.
            panel.localPosition = new Vector3(0, -panel.sizeDelta.y / 2 + PanelSize.sizeDelta.y / 2);
        }

        //見えてるとこX~Yまで生成
        int index = (int)((panel.sizeDelta.y / 2 + panel.localPosition.y) - (PanelSize.sizeDelta.y / 2)) / (int)ImageSize.y;

        index *= MaxLineNum;

        minNum = index + GetStartIndex();

        if (GetDataCount() == 0)
            yield break;

        int instansNum = 0;

        // Pulls the window back so it ends on the last item: 20 items and 12 objects with minNum 9
        // give 8, covering 8 to 19; with fewer items than objects this goes negative and is raised
        // to 0 below.
        if (minNum + maxImageNum > GetDataCount() - 1)
		{
            minNum = GetDataCount() - maxImageNum;
            index = minNum;
        }

        if (minNum < 0)
        {
            index = minNum = 0;
        }
        for (int i = index; i < index + maxImageNum; i++)
        {
            // Fewer data items than objects: stop here but still mark the build as done.
            if (GetDataCount() - 1 < i)
            {
                instanceflag = true;

                yield break;
            }
            GameObject obj;
            if (isImageV2)
            {
                // With isImageV2 the prefab is chosen per index through GetImagePre, which a
                // subclass has to override.
                obj = Instantiate(GetImagePre(i));
            }
            else
            {
                obj = Instantiate(ImagePre);
            }
            objectList.Add(obj);
            RectTransform rect = obj.GetComponent<RectTransform>();

            rect.SetParent(Scroll.content);
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            // Cell center measured from the content's top-left corner, minus Offset: with a
            // 100x100 ImageSize and 3 per row, i = 4 lies in column 1, row 1, giving x = 150 -
            // width/2 - Offset.x and y = height/2 - 150 - Offset.y.
            rect.localPosition = new Vector2(i % MaxLineNum * ImageSize.x - Scroll.content.sizeDelta.x / 2, i / MaxLineNum * -ImageSize.y + Scroll.content.sizeDelta.y / 2) - Offset;
            rect.localPosition += new Vector3(ImageSize.x / 2, -ImageSize.y / 2);

            if (isPosZero)
            {
                rect.localPosition = new Vector3(0, rect.localPosition.y);
            }

            SetController(obj);
            SetData(i, obj);
            maxNum = i;
            instansNum++;

            // Creates five objects and then waits one fixed update, spreading the instantiation
            // cost over several frames.
            if (instansNum == 5)
            {
                instansNum = 0;
                yield return new WaitForFixedUpdate();

            }

        }

        instanceflag = true;
    }

    /// <summary>
    /// Same build as InstanceImage, except that it waits one fixed update first, always uses
    /// ImagePre and ignores isPosZero.
    /// </summary>
    public virtual IEnumerator InstanceImageAccesory()
    {
        instanceflag = false;
        yield return new WaitForFixedUpdate();
        RectTransform panel = Scroll.content;
        panel.sizeDelta = new Vector2(PanelSize.sizeDelta.x, (((GetDataCount() - 1) / MaxLineNum) + 1) * ImageSize.y + Offset.y);


        if (panel.sizeDelta.y < PanelSize.sizeDelta.y)
		{
			panel.sizeDelta = new Vector2(PanelSize.sizeDelta.x, PanelSize.sizeDelta.y);
        }

        if (positionSet)
        {
            panel.localPosition = contentPosition;
        }
        else
        {
            panel.localPosition = new Vector3(0, -panel.sizeDelta.y / 2 + PanelSize.sizeDelta.y / 2);
        }

        //見えてるとこX~Yまで生成
        int index = (int)((panel.sizeDelta.y / 2 + panel.localPosition.y) - (PanelSize.sizeDelta.y / 2)) / (int)ImageSize.y;

        index *= MaxLineNum;

        minNum = index + GetStartIndex();

        if (GetDataCount() == 0)
            yield break;

        int instansNum = 0;

        if (minNum + maxImageNum > GetDataCount() - 1)
		{
            minNum = GetDataCount() - maxImageNum;
            index = minNum;
        }

        if (minNum < 0)
        {
            index = minNum = 0;
        }

        for (int i = index; i < index + maxImageNum; i++)
        {
            if (GetDataCount() - 1 < i)
            {
                instanceflag = true;

                yield break;
            }
            GameObject obj = Instantiate(ImagePre);
            objectList.Add(obj);
            RectTransform rect = obj.GetComponent<RectTransform>();

            rect.SetParent(Scroll.content);
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            rect.localPosition = new Vector2(i % MaxLineNum * ImageSize.x - Scroll.content.sizeDelta.x / 2, i / MaxLineNum * -ImageSize.y + Scroll.content.sizeDelta.y / 2) - Offset;
            rect.localPosition += new Vector3(ImageSize.x / 2, -ImageSize.y / 2);

            SetController(obj);
            SetData(i, obj);
            maxNum = i;
            instansNum++;

            if (instansNum == 5)
            {
                instansNum = 0;
                yield return new WaitForFixedUpdate();

            }

        }

        instanceflag = true;
    }
    /// <summary>
    /// Fills obj for data index num; it is called when the object is created and again each time it
    /// is recycled to a new index.
    /// </summary>
    protected virtual void SetData(int num, GameObject obj)
    {

    }

    protected virtual void SetController(GameObject obj)
    {

    }

    /// <summary>
    /// The base reports no data, so a build stops before creating anything unless this is
    /// overridden.
    /// </summary>
    protected virtual int GetDataCount()
    {
        return 0;
    }
    protected virtual int GetObjectListCount()
    {
        return objectList.Count;
    }

    /// <summary>
    /// The builds append to objectList without clearing it, so this destroys every live object and
    /// empties the list.
    /// </summary>
    protected virtual void DestroyAllObjectList()
    {
        foreach (var obj in objectList)
        {
            Destroy(obj);
        }
        objectList.Clear();
    }

    protected virtual int GetStartIndex()
    {
        return 0;
    }
    public virtual Vector2 GetContentPosition()
    {
        return Scroll.content.localPosition;
    }

    protected virtual void ImageUpdate()
    {

        if (GetObjectListCount() > 0 && instanceflag == true)
        {
            UpdateObjList();
        }

    }

    protected void UpdateObjList()
    {
        int pendingShift = 0;

        // Threshold is half the tile block height, taking MaxLineNum tiles per row; the PanelSize terms
        // cancel out.
        float position = (PanelSize.sizeDelta.y / 2) + ImageSize.y * (GetObjectListCount() / (float)MaxLineNum) / 2 - PanelSize.sizeDelta.y / 2;

        // Example: 12 objects at 3 per row with height 100 give 4 rows and a threshold of 200;
        // each object counts once, so a whole row past the edge counts 3 and moves 3 objects,
        // which is one row.
        foreach (GameObject c in objectList)
        {

            float itemPos = c.transform.localPosition.y + Scroll.content.localPosition.y;
            if (itemPos > position)
            {

                pendingShift++;
            }

            if (itemPos < -(position))
            {

                pendingShift--;
            }

        }

        PanelInit(pendingShift);
    }

    protected void PanelInit(int pendingShift)
    {
        //バナー全体をずらす
        if (pendingShift != 0)
        {

            if (pendingShift > 0)
            {
                BannerScrollUp(pendingShift);
            }
            else
            {
                BannerScrollDown(pendingShift);
            }
        }
    }

    protected void BannerScrollUp(int pendingShift)
    {

        for (int i = 1; pendingShift >= i; i++)
        {

            //個数が限界値に達したら抜ける
            if (GetDataCount() - 1 == maxNum)
            {
                return;
            }

            maxNum++;
            minNum++;
            //先頭のオブジェクトを末尾へ移動する
            GameObject temp = objectList[0];
            objectList.RemoveAt(0);

            RectTransform rect = temp.GetComponent<RectTransform>();
            rect.localPosition = new Vector2(maxNum % MaxLineNum * ImageSize.x - Scroll.content.sizeDelta.x / 2, maxNum / MaxLineNum * -ImageSize.y + Scroll.content.sizeDelta.y / 2) - Offset;
            rect.localPosition += new Vector3(ImageSize.x / 2, -ImageSize.y / 2);

            objectList.Add(temp);

            SetData(maxNum, temp);
            // Listeners receive the newly shown index after its data has been set.
            OnPlus.Invoke(maxNum);

        }
    }

    protected void BannerScrollDown(int pendingShift)
    {
        for (int i = -1; pendingShift <= i; i--)
        {

            //最低値をこえたら抜ける
            if (minNum == 0)
            {
                // At index 0 there is no earlier data to show, so the remaining shifts are
                // dropped.
                return;
            }

            maxNum--;
            minNum--;
            GameObject temp = objectList[objectList.Count - 1];
            objectList.RemoveAt(objectList.Count - 1);

            RectTransform rect = temp.GetComponent<RectTransform>();
            rect.localPosition = new Vector2(minNum % MaxLineNum * ImageSize.x - Scroll.content.sizeDelta.x / 2, minNum / MaxLineNum * -ImageSize.y + Scroll.content.sizeDelta.y / 2) - Offset;
            rect.localPosition += new Vector3(ImageSize.x / 2, -ImageSize.y / 2);

            objectList.Insert(0, temp);

            SetData(minNum, temp);
            OnMinus.Invoke(minNum);


        }
    }

    protected virtual GameObject GetImagePre(int idx)
    {
        return null;
    }
}
