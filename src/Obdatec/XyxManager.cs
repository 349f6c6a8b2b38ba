using UnityEngine;

namespace Obdatec
{
    /// <summary>
    /// Cross-promotion entries pushed by the channel: a pool of entries per key, taken and given back
    /// by index, with exposure and click reports.
    /// </summary>
    public class XyxManager : MonoSingleton<XyxManager, XyxBase>
    {
        public void init()
        {
            if (mInterface == null)
            {
                mInterface = Application.platform == RuntimePlatform.Android ? new XyxAndroid() : new XyxPc();
            }
        }

        public bool IsHaveIconPushItem()
        {
            return mInterface.IsHaveIconPushItem();
        }

        /// <summary>
        /// A free entry's index for the key, or -1 when there is none.
        /// </summary>
        public int GetEnablePushIndex(string key)
        {
            return mInterface.GetEnablePushIndex(key);
        }

        /// <summary>
        /// Gives a taken entry back to the key's pool.
        /// </summary>
        public void PushToEnablePushData(int index, string key)
        {
            mInterface.PushToEnablePushData(index, key);
        }

        public XYXItem GetPushData(int index, string key)
        {
            return mInterface.GetPushData(index, key);
        }

        public void Exposure(string adShowUrl, string icon)
        {
            mInterface.Exposure(adShowUrl, icon);
        }

        public void handleClick(XYXItem item)
        {
            mInterface.handleClick(item);
        }
    }

    [System.Serializable]
    public class XYXItem
    {
        public string icon;
        public string adShowUrl;
    }

    /// <summary>
    /// Defaults for a platform with no native layer: no entries.
    /// </summary>
    public abstract class XyxBase
    {
        public virtual bool IsHaveIconPushItem() { return false; }
        public virtual int GetEnablePushIndex(string key) { return -1; }
        public virtual void PushToEnablePushData(int index, string key) { }
        public virtual XYXItem GetPushData(int index, string key) { return null; }
        public virtual void Exposure(string adShowUrl, string icon) { }
        public virtual void handleClick(XYXItem item) { }
    }

    internal class XyxAndroid : XyxBase
    {
        public override bool IsHaveIconPushItem()
        {
            return AndroidBridge.Instance.CallFun<bool>("isHaveIconPushItem");
        }

        public override int GetEnablePushIndex(string key)
        {
            return AndroidBridge.Instance.CallFun<int>("getEnablePushIndex", key);
        }

        public override void PushToEnablePushData(int index, string key)
        {
            AndroidBridge.Instance.CallFun("pushToEnablePushData", index, key);
        }

        /// <summary>
        /// The activity answers with the entry as JSON.
        /// </summary>
        public override XYXItem GetPushData(int index, string key)
        {
            return JsonUtility.FromJson<XYXItem>(AndroidBridge.Instance.CallFun<string>("getPushData", index, key));
        }

        public override void Exposure(string adShowUrl, string icon)
        {
            AndroidBridge.Instance.CallFun("exposure", adShowUrl, icon);
        }

        public override void handleClick(XYXItem item)
        {
            AndroidBridge.Instance.CallFun("handleClick", item.adShowUrl, item.icon);
        }
    }

    internal class XyxPc : XyxBase
    {
    }
}
