/*
 * Exposes native platform services through CoreManager, which forwards each call to a CoreBase
 * chosen by init. These cover CD keys, web and activity pages, rank submission, device and channel
 * identifiers, notifications and a signature check. CoreBase supplies inert defaults, CoreAndroid
 * replaces most of them with calls to Java methods on the activity via AndroidBridge, and CorePc
 * keeps every default. The signature check is a coroutine defined once in CoreBase and used by
 * both implementations, with only its signature source differing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Obdatec.Extend;

namespace Obdatec
{
    /// <summary>
    /// Facade for native platform services; init binds the Android or desktop implementation once, and every
    /// call goes through it.
    /// </summary>
    public class CoreManager : MonoSingleton<CoreManager, CoreBase>
    {
        /// <summary>
        /// Assigns only when mInterface is null, so repeated calls keep the first implementation.
        /// Every other method here forwards to mInterface, so init has to come first.
        /// </summary>
        public void init()
        {
            if (mInterface == null)
            {
                // Android gets the Java-backed implementation. Every other platform, including the
                // editor and Windows players, gets CorePc.
                mInterface = Application.platform == RuntimePlatform.Android ? new CoreAndroid() : new CorePc();
            }
        }
        /// <summary>
        /// 使用兑换码
        /// </summary>
        public void UseCDKey(string dhm)
        {
            mInterface.UseCDKey(dhm);
        }
        /// <summary>
        /// 兑换码兑换功能是否开放
        /// </summary>
        public bool CDKeyIsSupport()
        {
            return mInterface.CDKeyIsSupport();
        }
        /// <summary>
        /// 打开活动页
        /// </summary>
        public void OpenActivityPage()
        {
            mInterface.OpenActivityPage();
        }

        public void OpenActivityNotice()
        {
            mInterface.OpenActivityNotice();
        }

        public void OpenRank()
        {
            mInterface.OpenRank();
        }

        public void OpenUserAgreement()
        {
            mInterface.OpenUserAgreement();
        }

        public void OpenPrivacyPolicy()
        {
            mInterface.OpenPrivacyPolicy();
        }


        //隐私条款
        //以网页形式打开
        public void OpenUserAgreementByWeb()
        {
            mInterface.OpenUserAgreementByWeb();
        }

        public void OpenFeedback()
        {
            mInterface.OpenFeedback();
        }


        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="usedCoins">金币消耗总数,金币消耗时使用</param>
        /// <param name="leftCoins">金币结存总数，金币提交数量时使用</param>
        public void SumbitRankData(string userId, int level, int score, int usedCoins, int leftCoins)
        {
            mInterface.SumbitRankData(userId, level, score, usedCoins, leftCoins);
        }

        /// <summary>
        /// 设置Game标识（必须第一个调用，否则后续功能无法使用）
        /// </summary>
        public void SetGameName(string gameName)
        {
            mInterface.SetGameName(gameName);
        }

        /// <summary>
        /// 获取当前渠道ID
        /// </summary>
        public string GetChannel()
        {
            // Like the other identifier getters here, this returns the implementation's value
            // unchanged, which is an empty string with CorePc.
            return mInterface.GetChannel();
        }

        /// <summary>
        /// 获取当前渠道的计费索引
        /// </summary>
        public string GetPrjid()
        {
            return mInterface.GetPrjid();
        }

        /// <summary>
        /// 获取当前游戏AppId
        /// </summary>
        public string GetAppid()
        {
            return mInterface.GetAppid();
        }

        /// <summary>
        /// 获取当前游戏登记号
        /// </summary>
        public string GetLsn()
        {
            return mInterface.GetLsn();
        }

        /// <summary>
        /// UUID
        /// </summary>
        public string GetUuid()
        {
            return mInterface.GetUuid();
        }

        /// <summary>
        /// IMSI
        /// </summary>
        public string GetImsi()
        {
            return mInterface.GetImsi();
        }

        /// <summary>
        /// IMEI
        /// </summary>
        public string GetImei()
        {
            return mInterface.GetImei();
        }
        /// <summary>
        /// 获取手机网络状态
        /// </summary>
        public int GetNetState()
        {
            return mInterface.GetNetState();
        }
        /// <summary>
        /// 签名检查
        /// </summary>
        public void CheckSignature(UnityAction successCall, UnityAction failCall)
        {
            // Runs CoreBase.CheckSignature as a coroutine on this component, so the callbacks
            // arrive in later frames. Deactivating or destroying this object stops the check
            // before either callback runs.
            StartCoroutine(mInterface.CheckSignature(successCall, failCall));
        }

        /// <summary>
        /// PackageName 包名
        /// </summary>
        public string GetPackageName()
        {
            return mInterface.GetPackageName();
        }
        /// <summary>
        /// VerName 版本名
        /// </summary>
        public string GetVerName()
        {
            return mInterface.GetVerName();

        }

        /// <summary>
        /// 审核开关
        /// </summary>
        public bool GetAuditSwitch()
        {
            return mInterface.GetAuditSwitch();
        }

        /// <summary>
        /// 获取自定义字段（用于云控）
        /// </summary>
        public string GetCustomSwitch(string key)
        {
            // The key is passed through to Java getCustomSwitch on Android. With CorePc, any key
            // yields an empty string.
            return mInterface.GetCustomSwitch(key);
        }

        public void OpenInnerUrl(string url)
        {
            mInterface.OpenInnerUrl(url);
        }

        public void OpenDialogWeb(string url, string title)
        {
            // The url and title reach Java unchanged on Android; with CorePc nothing opens.
            mInterface.OpenDialogWeb(url, title);
        }

        public void OpenActivityWeb(string url, string title)
        {
            mInterface.OpenActivityWeb(url, title);
        }

        /**
         * @param fireDate 期望提示时间，毫秒
         */
        public void NotifyNotification(int id, string body, long fireDate, int unitInterval, Dictionary<string, string> userinfo)
        {
            // userinfo may be null; CoreAndroid passes it on as a Java HashMap, or as null.
            mInterface.NotifyNotification(id, body, fireDate, unitInterval, userinfo);
        }

        public void CancleNotification(int id)
        {
            mInterface.CancleNotification(id);
        }

        /// <summary>
        /// 取消所有推送
        /// </summary>
        public void CancleNotificationAll()
        {
            // CoreAndroid does not override this, so with either implementation that init picks it
            // runs the empty CoreBase method.
            mInterface.CancleNotificationAll();
        }

        public bool Fastmark()
        {
            // Neither CoreAndroid nor CorePc overrides Fastmark, so it returns false with either
            // implementation that init picks.
            return mInterface.Fastmark();
        }

        /// <summary>
        /// 跳转评论
        /// </summary>
        public void JumpComment()
        {
            // Like CancleNotificationAll, this reaches only the empty CoreBase method with either
            // implementation.
            mInterface.JumpComment();
        }
    }

    /// <summary>
    /// Holds the defaults used on desktop and for anything CoreAndroid leaves alone. Actions do
    /// nothing, strings are empty, and flags are false except GetAuditSwitch, which is true.
    /// GetNetState returns -1.
    /// </summary>
    public abstract class CoreBase
    {
        public virtual void init() { }
        public virtual void UseCDKey(string dhm)
        {

        }

        public virtual bool CDKeyIsSupport()
        {
            return false;
        }

        public virtual void OpenActivityPage()
        {

        }

        public virtual void OpenActivityNotice()
        {

        }

        public virtual void OpenRank()
        {

        }
        /// <summary>
        /// 用户条款
        /// </summary>
        public virtual void OpenUserAgreement() { }

        /// <summary>
        /// 隐私条款
        /// </summary>
        public virtual void OpenPrivacyPolicy() { }

        /// <summary>
        /// 隐私条款
        /// 以网页形式打开
        /// </summary>
        public virtual void OpenUserAgreementByWeb() { }

        public virtual void OpenFeedback()
        {

        }

        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="usedCoins">金币消耗总数,金币消耗时使用</param>
        /// <param name="leftCoins">金币结存总数，金币提交数量时使用</param>
        public virtual void SumbitRankData(string userId, int level, int score, int usedCoins, int leftCoins) { }

        /// <summary>
        /// 设置Game标识（必须第一个调用，否则后续功能无法使用）
        /// </summary>
        public virtual void SetGameName(string gameName) { }

        /// <summary>
        /// 获取当前渠道ID
        /// </summary>
        public virtual string GetChannel()
        {
            return "";
        }

        /// <summary>
        /// 获取当前渠道的计费索引
        /// </summary>
        public virtual string GetPrjid()
        {
            return "";
        }

        /// <summary>
        /// 获取当前游戏AppId
        /// </summary>
        public virtual string GetAppid()
        {
            return "";
        }

        /// <summary>
        /// 获取当前游戏登记号
        /// </summary>
        public virtual string GetLsn()
        {
            return "";
        }

        /// <summary>
        /// UUID
        /// </summary>
        public virtual string GetUuid()
        {
            return "";
        }

        /// <summary>
        /// IMSI
        /// </summary>
        public virtual string GetImsi()
        {
            return "";
        }

        /// <summary>
        /// IMEI
        /// </summary>
        public virtual string GetImei()
        {
            return "";
        }
        /// <summary>
        /// 返回移动网络类型的int值-1未知,0无网络,1为2G网络,2为3G，3为wifi,4为4G
        /// </summary>
        public virtual int GetNetState()
        {
            // -1 is the unknown code from the table above, so desktop builds report the network
            // state as unknown.
            return -1;
        }

        /// <summary>
        /// Empty here, which makes CheckSignature end without calling either callback on any
        /// implementation that doesn't override this, CorePc included.
        /// </summary>
        public virtual string GetSignature()
        {
            return "";
        }
        /// <summary>
        /// PackageName 包名
        /// </summary>
        public virtual string GetPackageName()
        {
            return "";
        }
        /// <summary>
        /// VerName 版本名
        /// </summary>
        public virtual string GetVerName()
        {
            return "";
        }

        /// <summary>
        /// 审核开关
        /// </summary>
        public virtual bool GetAuditSwitch()
        {
            // Defaults to true, so CorePc reports the audit switch as on.
            return true;
        }

        /// <summary>
        /// 获取自定义字段（用于云控）
        /// </summary>
        public virtual string GetCustomSwitch(string key)
        {
            return "";
        }

        public virtual void OpenInnerUrl(string url) { }

        public virtual void OpenDialogWeb(string url, string title) { }

        public virtual void OpenActivityWeb(string url, string title) { }

        /**
         * @param fireDate 期望提示时间，毫秒
         * @param unitInterval 时间段
         */
        public virtual void NotifyNotification(int id, string body, long fireDate, int unitInterval, Dictionary<string, string> userinfo) { }

        public virtual void CancleNotification(int id) { }

        /// <summary>
        /// 取消所有推送
        /// </summary>
        public virtual void CancleNotificationAll() { }

        public virtual bool Fastmark() { return false; }

        /// <summary>
        /// 评论
        /// </summary>
        public virtual void JumpComment() { }

        /// <summary>
        /// Downloads st.txt from StreamingAssets and, once the request finishes, passes if the
        /// file's text contains the platform signature. An empty signature ends the coroutine with
        /// neither callback, so callers can't count on one of them firing. The request is sent
        /// before the signature is read, so the file is fetched even when the signature turns out
        /// to be empty.
        /// </summary>
        public virtual System.Collections.IEnumerator CheckSignature(UnityAction successCall, UnityAction failCall)
        {
            // streamingAssetsPath can be a plain path or a URL depending on the platform.
            // UnityWebRequest.Get reads it either way, including from inside the Android package.
            string url = Application.streamingAssetsPath + "/st.txt";
            UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            string keyWord = GetSignature();
            Debug.Log("CheckSignature : " + keyWord);
            if (keyWord.Length <= 0)
                yield break;

            // This is a substring test: a signature "AB12" matches any file text containing "AB12"
            // anywhere, including inside a longer value.
            if (!request.downloadHandler.text.Contains(keyWord))
            {
                // Runs only for a non-empty signature that is absent from the file, for example
                // signature "AB12" against file text "XY99".
                failCall();
            }
            else
            {
                successCall();
            }
        }
    }

    /// <summary>
    /// Each override calls the Java method named in its string literal, and those names must match
    /// the activity's methods exactly. Some differ from the C# name, such as getPkgName for
    /// GetPackageName, and CDKeyIsSupport with a capital C.
    /// </summary>
    internal class CoreAndroid : CoreBase
    {
        public override void init()
        {
        }

        public override void UseCDKey(string dhm)
        {
            AndroidBridge.Instance.CallFun("useCDKey", dhm);
        }

        public override bool CDKeyIsSupport()
        {
            return AndroidBridge.Instance.CallFun<bool>("CDKeyIsSupport");
        }

        public override void OpenActivityPage()
        {
            AndroidBridge.Instance.CallFun("openActivityPage");
        }

        public override void OpenActivityNotice()
        {
            AndroidBridge.Instance.CallFun("openActivityNotice");
        }

        public override void OpenRank()
        {
            AndroidBridge.Instance.CallFun("openRank");
        }
        public override void OpenUserAgreement()
        {
            AndroidBridge.Instance.CallFun("openUserAgreement");
        }

        public override void OpenPrivacyPolicy()
        {
            AndroidBridge.Instance.CallFun("openPrivacyPolicy");
        }

        public override void OpenUserAgreementByWeb()
        {
            AndroidBridge.Instance.CallFun("openUserAgreementByWeb");
        }

        public override void OpenFeedback()
        {
            AndroidBridge.Instance.CallFun("openFeedback");
        }

        public override void SumbitRankData(string userId, int level, int score, int usedCoins, int leftCoins)
        {
            // Arguments go in the order userId, level, score, usedCoins, leftCoins. The Java side
            // receives them by position, so reordering them here changes their meaning.
            AndroidBridge.Instance.CallFun("sumbitRankData", userId, level, score, usedCoins, leftCoins);
        }

        public override void SetGameName(string gameName)
        {
            AndroidBridge.Instance.CallFun("setGameName", gameName);
        }

        public override string GetChannel()
        {
            // Strings come back from Java through Call<string>; the getters below follow the same
            // pattern.
            return AndroidBridge.Instance.CallFun<string>("getChannel");
        }

        public override string GetPrjid()
        {
            return AndroidBridge.Instance.CallFun<string>("getPrjid");
        }

        public override string GetAppid()
        {
            return AndroidBridge.Instance.CallFun<string>("getAppid");
        }

        public override string GetLsn()
        {
            return AndroidBridge.Instance.CallFun<string>("getLsn");
        }

        public override string GetUuid()
        {
            return AndroidBridge.Instance.CallFun<string>("getUuid");
        }

        public override string GetImsi()
        {
            return AndroidBridge.Instance.CallFun<string>("getImsi");
        }

        public override string GetImei()
        {
            return AndroidBridge.Instance.CallFun<string>("getImei");
        }

        public override int GetNetState()
        {
            return AndroidBridge.Instance.CallFun<int>("getNetState");
        }

        public override string GetSignature()
        {
            return AndroidBridge.Instance.CallFun<string>("getSignature");
        }

        public override string GetPackageName()
        {
            return AndroidBridge.Instance.CallFun<string>("getPkgName");
        }

        public override string GetVerName()
        {
            return AndroidBridge.Instance.CallFun<string>("getVerName");
        }

        public override bool GetAuditSwitch()
        {
            return AndroidBridge.Instance.CallFun<bool>("getAuditSwitch");
        }

        public override string GetCustomSwitch(string key)
        {
            return AndroidBridge.Instance.CallFun<string>("getCustomSwitch", key);
        }

        public override void OpenInnerUrl(string url)
        {
            AndroidBridge.Instance.CallFun("openInnerUrl", url);
        }

        public override void OpenDialogWeb(string url, string title)
        {
            AndroidBridge.Instance.CallFun("openDialogWeb", url, title);
        }

        public override void OpenActivityWeb(string url, string title)
        {
            AndroidBridge.Instance.CallFun("openActivityWeb", url, title);
        }

        /**
         * @param fireDate 期望提示时间，毫秒
         */
        public override void NotifyNotification(int id, string body, long fireDate, int unitInterval, Dictionary<string, string> userinfo)
        {
            // userinfo travels as the java.util.HashMap that DicToMap builds, or as null when it
            // is null.
            AndroidBridge.Instance.CallFun("notifyNotification", id, body, fireDate, unitInterval, DicToMap(userinfo));
        }

        public override void CancleNotification(int id)
        {
            AndroidBridge.Instance.CallFun("cancleNotification", id);
        }

        /// <summary>
        /// Returns null off Android or for a null dictionary. Otherwise it copies every pair into a
        /// new java.util.HashMap, so {"k": "v"} becomes a map with k mapped to v.
        /// </summary>
        private AndroidJavaObject DicToMap(Dictionary<string, string> dictionary)
        {
            if (Application.platform != RuntimePlatform.Android)
                return null;
            if (dictionary == null)
                return null;
            AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap");
            foreach (KeyValuePair<string, string> kv in dictionary)
            {
                // put returns the key's previous value, which is discarded. Duplicate keys can't
                // occur, because the source is a Dictionary.
                map.Call<string>("put", kv.Key, kv.Value);
            }
            return map;
        }
    }

    /// <summary>
    /// Overrides only init, so every call on desktop gets the CoreBase defaults.
    /// </summary>
    internal class CorePc : CoreBase
    {
        public override void init()
        {
        }

    }
}
