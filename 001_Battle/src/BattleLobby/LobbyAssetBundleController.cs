/*
 * Holds lobby asset helpers. GetSpriteAssetBundle passes a URL to the image's
 * UIAssetLoadController and yields once. ConvertID turns a numeric id into the zero-padded string
 * used in asset paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace BattleLobby
{
    public class LobbyAssetBundleController : Singleton<LobbyAssetBundleController>
    {
        /// <summary>
        /// The coroutine only starts the load and yields a single frame; it does not wait for the
        /// asset to finish loading.
        /// </summary>
        public IEnumerator GetSpriteAssetBundle(string url, RawImage image)
        {
            UIAssetLoadController loader = image.GetComponent<UIAssetLoadController>();
            loader.Load(url, false, true);
            yield return 0;
        }

        /// <summary>
        /// Pads non-negative ids to four digits: 0 gives "0000", 7 gives "0007", 42 gives "0042",
        /// and 12345 stays "12345". Any negative id falls back to "0001".
        /// </summary>
        public string ConvertID(int id)
        {
            string strId = "0001";

            if (id < 0)
            {
                return strId;
            }

            if (id < 10)
            {
                strId = "000" + id.ToString();
            }
            else if (id < 100)
            {
                strId = "00" + id.ToString();
            }
            else if (id < 1000)
            {
                strId = "0" + id.ToString();
            }
            else strId = id.ToString();

            return strId;
        }

        /// <summary> ミッションボーナス画像割り振り </summary>
        private void SetMissionBonus(int type)
        {
            switch (type)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
            }
        }

        /// <summary> ドロップアイテム画像割り振り </summary>
        private void SetDropItem(int type)
        {
            switch (type)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
            }
        }
    }
}
