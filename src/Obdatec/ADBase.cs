/*
 * Defines the ad operations as a base class whose defaults treat every ad as ready, available and
 * openable in any level, with an empty position parameter and a video limit of 0. ADAndroid
 * forwards each operation to a Java method on the current activity through AndroidBridge. ADPc
 * overrides only OpenAd, and reports an immediate success back to ADManager.
 */
using UnityEngine;
using Obdatec.Extend;

namespace Obdatec
{
    public abstract class ADBase
    {
        public virtual void init() { }

        public virtual void OpenAd(string adName) { }

        public virtual void OpenAd(string adName, int width, int height, int x, int y) { }

        public virtual void CloseAd(string adName) { }

        /// <summary>
        /// ADPc doesn't override this, so on desktop readiness never stops ADManager.OpenAd.
        /// </summary>
        public virtual bool IsAdReady(string adName)
        {
            return true;
        }

        public virtual bool IsAdBeOpenInLevel(string adName, int level)
        {
            return true;
        }

        public virtual string GetAdPositionParam(string adName, string param)
        {
            return "";
        }

        public virtual bool IsAdTypeExist(string adType)
        {
            return true;
        }

        public virtual int GetVideoLimitOpenNum()
        {
            return 0;
        }
    }

    internal class ADAndroid : ADBase
    {
        private AndroidJavaObject curActivity;

        public override void init()
        {
        }
        public override void OpenAd(string adName)
        {
            AndroidBridge.Instance.CallFun("openAd", adName);
        }

        /// <summary>
        /// 用这个方法前首先先用getAdPositionParam方式去获取AD相应的信息然后进行广告初始化操作
        /// </summary>
        public override void OpenAd(string adName, int width, int height, int x, int y)
        {
            // Sends the name, size and position to the Java method openYsAd in that order, with no
            // scaling here; ADManager's seven-argument overload converts from a design resolution
            // before it reaches this call.
            AndroidBridge.Instance.CallFun("openYsAd", adName, width, height, x, y);
        }

        public override void CloseAd(string adName)
        {
            AndroidBridge.Instance.CallFun("closeAd", adName);
        }

        public override bool IsAdReady(string adName)
        {
            return AndroidBridge.Instance.CallFun<bool>("isAdReady", adName);
        }

        public override bool IsAdBeOpenInLevel(string adName, int level)
        {
            return AndroidBridge.Instance.CallFun<bool>("isAdBeOpenInLevel", adName, level);
        }

        /// <summary>
        /// 获取AD所需的参数信息
        /// </summary>
        public override string GetAdPositionParam(string adName, string param)
        {
            return AndroidBridge.Instance.CallFun<string>("getAdPositionParam", adName, param);
        }

        public override bool IsAdTypeExist(string adName)
        {
            return AndroidBridge.Instance.CallFun<bool>("isAdTypeExist", adName);
        }

        public override int GetVideoLimitOpenNum()
        {
            return AndroidBridge.Instance.CallFun<int>("getVideoLimitOpenNum");
        }
    }
    internal class ADPc : ADBase
    {
        public override void OpenAd(string adName)
        {
            // Completes at once with success. For ad "Reward" it passes "Reward#true", which
            // VideoCallBack splits on '#' to run and then drop the callback stored under "Reward".
            MonoSingleton<ADManager, ADBase>.Instance.VideoCallBack(adName + "#true");
        }
    }
}
