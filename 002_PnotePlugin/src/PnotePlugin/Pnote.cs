/*
 * Wraps a push-notification service for Unity on Android by forwarding each call to the current
 * Unity activity through AndroidJavaObject.Call, using a Java method name that starts with onCall.
 * A Pnote is normally reached through Instance. Its constructor looks up the activity once and
 * keeps it, so every later call goes to that same object. The public app_id, secret_key and
 * sender_id fields are read only when Initaillize or SetAPPID runs, so they must be set before
 * those calls. The Send and Regist methods take no arguments, so any data they rely on can only
 * come from earlier setter calls.
 */
namespace PnotePlugin
{
    public class Pnote
    {
        /// <summary>
        /// These are read when Initaillize runs, and app_id is also read by SetAPPID. Changing them
        /// afterwards reaches the Java side only when one of those calls is made again.
        /// </summary>
        public string app_id = string.Empty;
        public string secret_key = string.Empty;
        public string sender_id = string.Empty;

        /// <summary>
        /// Current Unity activity, fetched once in the constructor. Every public method except
        /// GetRegistId calls into it.
        /// </summary>
        private UnityEngine.AndroidJavaObject pnoteAndoird;

        /// <summary>
        /// Shared object returned by Instance. The constructor overwrites it, so the most recently
        /// constructed Pnote is the one Instance returns.
        /// </summary>
        private static Pnote instance;

        //コンストラクタ
        public Pnote()
        {
            instance = this;

            //現在のアクティビティを取得
            UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // currentActivity is a static field of UnityPlayer. It is read only here, so a Pnote
            // keeps pointing at the activity that was current when it was built.
            this.pnoteAndoird = jc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
        }

        #region singleton

        public static Pnote Instance
        {
            get
            {
                // Created on first access. The constructor itself assigns instance, so the
                // assignment below stores the same object.
                if (instance == null)
                {
                    instance = new Pnote();
                }
                return instance;
            }
        }

        #endregion

        /// <summary>
        /// 初期設定
        /// </summary>
        public void Initaillize()
        {
            // Passes the three fields as they are at call time. Any field that was never assigned
            // is sent as an empty string.
            this.pnoteAndoird.Call("onCallInitaillize", this.app_id, this.secret_key, this.sender_id);
        }

        /// <summary>
        /// Regist_IDを返却する(常に空文字)
        /// </summary>
        public string GetRegistId()
        {
            return string.Empty;
        }

        /// <summary>
        /// AppIDをセットする(変数として外から宣言が可能)
        /// </summary>
        /// <param name="id">Application ID</param>
        public void SetAPPID(string id = "")
        {
            // An empty or omitted id keeps the earlier app_id, which is still sent below. For
            // example, SetAPPID() after app_id = "abc" sends "abc".
            if (id != string.Empty)
            {
                this.app_id = id;
            }
            this.pnoteAndoird.Call("onCallSetAPPID", this.app_id);
        }

        /// <summary>
        /// デバイス情報を登録
        /// </summary>
        public void RegistDevice()
        {
            this.pnoteAndoird.Call("onCallRegistDevice");
        }

        /// <summary>
        /// デバイス情報を登録解除
        /// </summary>
        public void UnregistDevice()
        {
            this.pnoteAndoird.Call("onCallUnregistDevice");
        }

        /// <summary>
        /// GUID:プリ管理システム連動用ユニークID生成をセットする
        /// </summary>
        public void SetGUID(string guid)
        {
            this.pnoteAndoird.Call("onCallSetGUID", guid);
        }

        /// <summary>
        /// Noah_IDをセットする
        /// </summary>
        public void SetNoahID(string noah_id)
        {
            this.pnoteAndoird.Call("onCallSetNoahID", noah_id);
        }

        /// <summary>
        /// GUID:プリ管理システム連動用ユニークID生成 (送信先)をセットする
        /// </summary>
        public void SetReceiverGUID(string receiver_id)
        {
            this.pnoteAndoird.Call("onCallSetReceiverGUID", receiver_id);
        }

        /// <summary>
        /// Noah_ID (送信先)をセットする
        /// </summary>
        public void SetReceiverNoahID(string receiver_noah_id)
        {
            this.pnoteAndoird.Call("onCallSetReceiverNoahID", receiver_noah_id);
        }

        /// <summary>
        /// メッセージをセットする
        /// </summary>
        public void SetMessage(string message)
        {
            this.pnoteAndoird.Call("onCallSetMessage", message);
        }

        /// <summary>
        /// メッセージを送信する
        /// </summary>
        public void SendMessage()
        {
            this.pnoteAndoird.Call("onCallSendMessage");
        }

        /// <summary>
        /// メッセージを送信する(オペレートモード用※NEW)
        /// </summary>
        public void SendMessageToNoaId()
        {
            this.pnoteAndoird.Call("onCallSendMessageToNoaId");
        }

        /// <summary>
        /// タグの文字列をセットする
        /// </summary>
        /// <param name="tags"></param>
        public void SetTagAll(string tags)
        {
            this.pnoteAndoird.Call("onCallSetTagAll", tags);
        }

        /// <summary>
        /// タグの文字列を送信する
        /// </summary>
        public void SendTagAll()
        {
            this.pnoteAndoird.Call("onCallSendTagAll");
        }

        /// <summary>
        /// タグ番号と値をセットする
        /// </summary>
        public void SetTagOne(int tagNum, int tagValue)
        {
            // Both ints go to Java as separate arguments. SendTagOne later identifies the tag by
            // the same number.
            this.pnoteAndoird.Call("onCallSetTagOne", tagNum, tagValue);
        }

        /// <summary>
        /// タグ番号の値を送信する
        /// </summary>
        public void SendTagOne(int tagNum)
        {
            this.pnoteAndoird.Call("onCallSendTagOne", tagNum);
        }

        /// <summary>
        /// 送信先OSを変更する
        /// </summary>
        public void SetSendOS(SEND_OS selected_os)
        {
            // The enum is cast to its declared number, so IOS_ANDROID is sent as 3.
            this.pnoteAndoird.Call("onCallSetSendOS", (int)selected_os);
        }

        /// <summary>
        /// 送信メッセージをセットする
        /// ※iOSでは必要なし
        /// </summary>
        public void SetNotificationMessage(string message)
        {
            this.pnoteAndoird.Call("onCallSetNotificationMessage", message);
        }

        /// <summary>
        /// バッチ数をセットする
        /// </summary>
        public void SetBadge(string badge)
        {
            this.pnoteAndoird.Call("onCallSetBadge", badge);
        }

        /// <summary>
        /// サウンドファイル名をセットする
        /// </summary>
        public void SetSound(string sound)
        {
            this.pnoteAndoird.Call("onCallSetSound", sound);
        }

        /// <summary>
        /// プッシュ通知連動起動アクティビティーパス名をセットする
        /// ※iOSでは必要なし
        /// </summary>
        public void SetLaunch(string launch)
        {
            this.pnoteAndoird.Call("onCallSetLaunch", launch);
        }

        /// <summary>
        /// 配信タイミング指定
        /// </summary>
        public void SetReservation(RESERVATION reservation)
        {
            // IMMEDIATELY has no explicit value, so it is sent as 0, and RESERVATION is sent as 1.
            this.pnoteAndoird.Call("onCallSetReservation", (int)reservation);
        }

        /// <summary>
        /// 配信日時をセットする
        /// </summary>
        public void SetSendingAt(int year, int month, int day, int hour, int minute, int second)
        {
            // Builds the time as year/month/day hour:minute:second, with every part except the
            // year zero-padded to two digits. For example, month 3, day 7, hour 9, minute 5 and
            // second 0 give "/03/07 09:05:00" after the year. No part is range-checked.
            string sending_at = year.ToString() + "/" + SetNumToDigit2String(month) + "/" + SetNumToDigit2String(day);
            sending_at += " " + SetNumToDigit2String(hour) + ":" + SetNumToDigit2String(minute) + ":" + SetNumToDigit2String(second);
            this.pnoteAndoird.Call("onCallSetSendingAt", sending_at);
        }


        /// <summary>
        /// Adds one leading zero only when num is below 10, so 7 becomes "07" and 12 stays "12".
        /// Values of 100 or more keep all their digits.
        /// </summary>
        private string SetNumToDigit2String(int num)
        {
            string string_num = num.ToString();
            if (num < 10)
            {
                string_num = "0" + string_num;
            }
            return string_num;
        }

        /// <summary>
        /// プッシュ通知情報をセットする
        /// </summary>
        public void NotificationRegist()
        {
            this.pnoteAndoird.Call("onCallNotificationRegist");
        }


        //プッシュノートの設定情報
        //送信OS指定
        public enum SEND_OS
        {
            /// <summary>
            /// These numbers are what SetSendOS passes to Java, so renumbering them changes what
            /// the Java side receives.
            /// </summary>
            IOS               = 1,        //iOSのみ送信
            ANDROID           = 2,        //Androidのみ送信
            IOS_ANDROID       = 3,        //iOSとAndroidのみ送信
            KINDLE            = 4,        //kindleのみ送信
            IOS_ANDROID_KINDLE = 5        //iOSとAndroidとKindleのみ送信
        };

        //配信タイミング指定
        public enum RESERVATION
        {
            IMMEDIATELY,    //即時
            RESERVATION     //予約
        };
    }
}
