/*
 * Shows one status icon, with a loading marker until SetStatusImage supplies a texture. SetDestroy
 * destroys the object unless NoDestroy was called since the previous SetDestroy, then clears that
 * flag. When Unity destroys the object, OnDestroy passes statusid to the stored callback so the
 * owner can drop its entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BuffDebuffIcon : MonoBehaviour
    {
        public UIAssetLoadController loader;
        public RawImage Image;

        int statusid;
        System.Action<int> action;

        bool isNoDestroy;

        public void SetStatusid(int id)
        {
            statusid = id;
        }

        void OnDestroy()
        {
            // This runs on any destruction, including the parent's, and reports only if SetDestroy
            // stored a callback.
            DestroyIcon();
        }

        /// <summary>
        /// ローディングアイコンを出す
        /// </summary>
        public void Loading()
        {
            loader.MakeAssetLoadingObj(loader.LoadUIsize, this.transform, null);
        }

        /// <summary>
        /// ステータスアイコンを設定する
        /// </summary>
        public void SetStatusImage(Texture2D texture)
        {
            this.Image.texture = texture;
            this.Image.color = Color.white;
            // Removes the loading marker made by Loading.
            this.loader.DestroyAssetLoadParentObj();
        }

        /// <summary>
        /// このオブジェクト破棄時に実行する事
        /// </summary>
        /// <param name="action"></param>
        public void SetDestroy(System.Action<int> action)
        {
            this.action = action;
            DestroyObj();
            // The flag is cleared after the check, so a kept icon must be marked again before the
            // next pass.
            isNoDestroy = false;
        }

        /// <summary>
        /// オブジェクトを残す
        /// </summary>
        public void NoDestroy()
        {
            isNoDestroy = true;
        }

        /// <summary>
        /// アイコン破棄時に実行
        /// </summary>
        void DestroyIcon()
        {
            if(action != null)
            {
                action(statusid);
            }
        }

        /// <summary>
        /// オブジェクトを破棄
        /// </summary>
        void DestroyObj()
        {
            if (!isNoDestroy)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
