/*
 * Builds a grid of empty RectTransform points covering the screen under a root "LocatorMap" object
 * and snaps positions to the nearest point. Awake reads the half-quality preference and runs the
 * Resize methods before initLocator, so the points are laid out with the final spacing. Spacing
 * comes from the serialized interval, 100 when unset, with the leftover screen pixels spread over
 * the cells. getLocatorPosition looks only at the four corners of the cell holding the input, and
 * RefreshLocate moves or adds points after a size change.
 */
using UnityEngine;
using System.Collections.Generic;
//**************************************************					
//	画像の位置の決定
//**************************************************	
namespace Battle
{
    public class LocatorController : MonoBehaviourCustom
    {
        int _Y_LocatorNum;                                  //Yの座標の必要な数 
        [SerializeField]
        int _Y_LocatorIntervalSize;
        int _Y_Size;                                        //Y座標の間隔
        int _X_LocatorNum;
        [SerializeField]
        int _X_LocatorIntervalSize;
        int _X_Size;             
        GameObject _LocatorMap;
        List<GameObject> Locator = new List<GameObject>();  //直接指定用座標
        Transform _Canvas;
        bool LowResolution = false;

        /// <summary>
        /// Lazy: 0 means not yet computed, then screen height divided by the interval, e.g. 1080 /
        /// 100 = 10; ResizeYLocator also sets it directly.
        /// </summary>
        int Y_LocatorNum
        {
            get
            {
                if (_Y_LocatorNum == 0)
                {
                    _Y_LocatorNum = Screen.height / Y_LocatorIntervalSize;
                }
                return _Y_LocatorNum;
            }
            set
            {
                _Y_LocatorNum = value;
            }
        }
        public int Y_LocatorIntervalSize
        {
            get
            {
                // An unset interval of 0 becomes 100, which also keeps the other getters from
                // dividing by 0.
                if (_Y_LocatorIntervalSize == 0)
                {
                    _Y_LocatorIntervalSize = 100;
                }
                return _Y_LocatorIntervalSize;
            }
            set
            {
                _Y_LocatorIntervalSize = value;
            }
        }

        int Y_Size
        {
            get
            {
                if (_Y_Size == 0)
                {
                    int tmpSizeDif = Screen.height % Y_LocatorIntervalSize;
                    // Spreads the leftover pixels over the cells with integer division: height
                    // 1080 and interval 100 give 10 cells, remainder 80, size 100 + 80 / 10 = 108.
                    _Y_Size = Y_LocatorIntervalSize + tmpSizeDif / Y_LocatorNum;
                }
                return _Y_Size;
            }
            set
            {
                _Y_Size = value;
            }
        }

        int X_LocatorNum
        {
            get
            {
                if (_X_LocatorNum == 0)
                {
                    _X_LocatorNum = Screen.width / X_LocatorIntervalSize;
                }
                return _X_LocatorNum;
            }
            set
            {
                _X_LocatorNum = value;
            }
        }
        public int X_LocatorIntervalSize
        {
            get
            {
                if (_X_LocatorIntervalSize == 0)
                {
                    _X_LocatorIntervalSize = 100;
                }
                return _X_LocatorIntervalSize;
            }
            set
            {
                _X_LocatorIntervalSize = value;
            }
        }

        int X_Size
        {
            get
            {
                if (_X_Size == 0)
                {
                    int tmpSizeDif = Screen.width % X_LocatorIntervalSize;
                    _X_Size = X_LocatorIntervalSize + tmpSizeDif / X_LocatorNum;
                }
                return _X_Size;
            }
            set
            {
                _X_Size = value;
            }
        }

        GameObject LocatorMap
        {
            get
            {


                if (_LocatorMap == null)
                {
                    // Created at the scene root, since a new GameObject has no parent.
                    _LocatorMap  = new GameObject("LocatorMap");
                }
                return _LocatorMap;
            }
        }

        Transform canvas
        {
            get
            {
                // Walks up from the parent to the first transform carrying a Canvas component.
                if (_Canvas == null)
                {
                    _Canvas = gameObject.transform.parent;
                    while (_Canvas.GetComponent<Canvas>() == null)
                    {
                        _Canvas = _Canvas.parent;
                    }
                }
                return _Canvas;
            }
        }

        void Awake()
        {
            // A stored value above 0 makes both Resize methods halve their interval, giving a
            // denser grid.
            if(PlayerPrefs.GetInt("isScreenQualityHalf",0)>0){
                LowResolution = true;
            }

            ResizeYLocator();
            ResizeXLocator();
            initLocator();
        }



        void initLocator()
        {
            RectTransform _tmpRT = LocatorMap.AddComponent<RectTransform> ();

            // Anchors and pivot at the bottom-left and sized to the screen, so grid coordinates
            // start at 0, 0 in the lower-left corner.
            _tmpRT.anchorMax=Vector2.zero;
            _tmpRT.anchorMin=Vector2.zero;
            _tmpRT.pivot=Vector2.zero;
            _tmpRT.sizeDelta = new Vector2(Screen.width, Screen.height);
            LocatorMap.transform.SetSiblingIndex(1);

            // Both loops are inclusive, giving (X_LocatorNum + 1) × (Y_LocatorNum + 1) points, so
            // the right and top edges get points too.
            for(int _y =0; _y <= Y_LocatorNum;_y++){
                for(int _x =0; _x <= X_LocatorNum;_x++){
                   GameObject tmp = new GameObject();
                    Locator.Add(tmp);

                    // Row-major from the bottom: with X_LocatorNum 19 each row holds 20 points and
                    // (3, 2) is index 43, which is also the object's name and its place in
                    // Locator.
                    int pointIndex = (_x) + (_y * (X_LocatorNum +1));

                    tmp.name = System.Convert.ToString(pointIndex);
                    RectTransform rectTransform = tmp.AddComponent<RectTransform> ();
                    rectTransform.anchorMax=Vector2.zero;
                    rectTransform.anchorMin=Vector2.zero;
                    rectTransform.localPosition = new Vector2(X_Size * _x, Y_Size * _y);
                    // With worldPositionStays false the local position set above is kept relative
                    // to LocatorMap.
                    rectTransform.SetParent(LocatorMap.transform,false);
                }
            }
        }

        public Vector3 getLocatorPosition(Vector2 Vec)
        {
           float LocatorCheck;
        
           Vector2 VecResult;
            //ひとまずたんまつのサイズで
            int Xcheck = (int)(Vec.x / X_Size);
            int Ycheck = (int)(Vec.y / Y_Size);


            // Only a point closer than 100 units is accepted; if none qualifies the result stays
            // at 0, 0. The int casts truncate, choosing the cell whose lower-left corner is
            // Xcheck, Ycheck.
            LocatorCheck = 100f;
            VecResult = new Vector2();


            // Checks the cell's four corners, skipping any outside the grid. Example: sizes 108
            // and Vec (250, 120) give cell (2, 1); of (216,108), (324,108), (216,216) and
            // (324,216), the first is nearest, about 36 away.
            for (int X = Xcheck; X <= Xcheck +1; X++)
            {
                
                for (int Y = Ycheck; Y <= Ycheck +1;Y++){

                if (X >= 0 && Y >= 0 && X <= X_LocatorNum && Y <= Y_LocatorNum)
                {
                    GameObject tmpGameObj = Locator[X + (Y * (X_LocatorNum + 1))];
                    RectTransform tmpRectTrans = tmpGameObj.GetComponent<RectTransform>();
                    if (LocatorCheck > Vector2.Distance(Vec, tmpRectTrans.anchoredPosition))
                    {
                        LocatorCheck = Vector2.Distance(Vec, tmpRectTrans.anchoredPosition);
                        VecResult = tmpRectTrans.anchoredPosition;
                    }
                }
            }

        }
            return new Vector3(VecResult.x, VecResult.y, 100f);
        }


        /// <summary>
        /// Reuses points by index and creates missing ones; points beyond the new count stay in the
        /// list and the scene unchanged.
        /// </summary>
        void RefreshLocate()
        {
            ResizeYLocator();
            ResizeXLocator();

            for (int _y = 0; _y <= Y_LocatorNum; _y++)
            {
                for (int _x = 0; _x <= X_LocatorNum; _x++)
                {
                    int pointIndex = (_x) + (_y * (X_LocatorNum + 1));

                    if (pointIndex <= Locator.Count - 1)
                    {
                        GameObject tmpGameObj = Locator[pointIndex];
                        RectTransform rectTransform = tmpGameObj.GetComponent<RectTransform>();
                        rectTransform.localPosition = new Vector2(X_Size * _x, Y_Size * _y);
                    }
                    else
                    {
                        GameObject tmp = new GameObject();
                        Locator.Add(tmp);

                        tmp.name = System.Convert.ToString(pointIndex);
                        RectTransform rectTransform = tmp.AddComponent<RectTransform>();
                        rectTransform.anchorMax = Vector2.zero;
                        rectTransform.anchorMin = Vector2.zero;
                        rectTransform.localPosition = new Vector2(X_Size * _x, Y_Size * _y);
                        rectTransform.SetParent(LocatorMap.transform, false);
                    }
                }
            }
        }

        void ResizeYLocator(){
            // Writes the possibly halved interval back, then derives count and size as the lazy
            // getters do. Low-resolution example: 100 becomes 50, height 1080 gives 21 cells,
            // remainder 30, size 50 + 30 / 21 = 51.
            int tmpnumY = LowResolution?
                Y_LocatorIntervalSize/2:
                Y_LocatorIntervalSize;
            
            Y_LocatorIntervalSize = tmpnumY;
            Y_LocatorNum = Screen.height / tmpnumY;

            int tmpSizeDif = Screen.height % tmpnumY;
            Y_Size = tmpnumY + tmpSizeDif / Y_LocatorNum;
        }

        void ResizeXLocator(){
            // Same steps as ResizeYLocator, using the screen width.
            int tmpnumX = LowResolution?
                X_LocatorIntervalSize/2:
                X_LocatorIntervalSize;
            X_LocatorIntervalSize = tmpnumX;
            X_LocatorNum = Screen.width / tmpnumX;

            int tmpSizeDif = Screen.width % tmpnumX;
            X_Size = tmpnumX + tmpSizeDif / X_LocatorNum;
        }
    }
}
