/*
 * Static helpers that build popups from resource prefabs through PopupObjects.ResourcesLoad. Each
 * popup is parented under the HeaderController's parent, placed at the origin with unit scale and
 * zero sizeDelta, and moved to the front. The OK-only popup is kept in one static field, so a new
 * one replaces the old one. OK/Cancel popups are returned to the caller, who must destroy them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnitDetail{
    public class UnitDetailPopupController : MonoBehaviour
    {
        public static GameObject OnlyOkPopupObject { get; private set; }
        private const string onlyOkPopupPath = "Popup01Medium";
        private const string okCancelPopupPath = "Popup02Medium";

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        #region Ok&Cancel機能

        /// <summary>
        /// Destroys any earlier OK-only popup first. The OK action destroys the popup, re-enables
        /// the back button manager and then runs addEvent if one was given. The model comes from
        /// PopupModel.OkCancel with a null negative action.
        /// </summary>
        public static void CreateOnlyOkPopup(string title, string detail, UnityEngine.Events.UnityAction addEvent = null)
        {
            if (OnlyOkPopupObject != null)
                Destroy(OnlyOkPopupObject);

            UnityAction action = () =>
            {
                DestroyOnlyOkPopup();
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                if (addEvent != null)
                {
                    addEvent();
                }
            };

            PopupModel model = PopupModel.OkCancel(title, detail, action, null);
            OnlyOkPopupObject = PopupObjects.ResourcesLoad(onlyOkPopupPath, model, true);
            OnlyOkPopupObject.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);

            var rect = OnlyOkPopupObject.GetComponent<RectTransform>();
            rect.transform.localPosition = Vector3.zero;
            rect.transform.localScale = Vector3.one;
            // With stretched anchors, a zero sizeDelta makes the popup fill its parent.
            rect.sizeDelta = Vector2.zero;

            // As last sibling it draws above the other children of that parent.
            OnlyOkPopupObject.transform.SetAsLastSibling();
        }

        /// <summary>
        /// The field is not cleared here. Unity's null comparison on it turns true once the destroy
        /// has taken effect.
        /// </summary>
        public static void DestroyOnlyOkPopup()
        {
            if (OnlyOkPopupObject != null)
            {
                Destroy(OnlyOkPopupObject);
            }
        }

        /// <summary>
        /// OKキャンセルのポップアップを表示します。
        /// </summary>
        /// <param name="title"></param>
        /// <param name="detail"></param>
        /// <param name="PositiveAction"></param>
        /// <param name="NegativeAction"></param>
        public static GameObject CreateOkCancelPopup(
            string title,
            string detail,
            UnityAction PositiveAction  = null,
            UnityAction NegativeAction  = null,
            bool isWithAnim             = false)
        {
            GameObject popupObject;
            PopupModel model = PopupModel.OkCancel(title, detail, PositiveAction, NegativeAction);
            // isWithAnim is passed to ResourcesLoad; the OK-only popup always passes true.
            popupObject      = PopupObjects.ResourcesLoad(okCancelPopupPath, model, isWithAnim);
            popupObject.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);

            var rect = popupObject.GetComponent<RectTransform>();
            rect.transform.localPosition = Vector3.zero;
            rect.transform.localScale = Vector3.one;
            rect.sizeDelta = Vector2.zero;

            popupObject.transform.SetAsLastSibling();
            return popupObject;
        }

        #endregion
    }
}
