/*
 * Wraps Unity's current Android activity and calls its Java methods by name, with or without a
 * return value. OnSingletonInit reads UnityPlayer.currentActivity once and throws if it is null,
 * so every later call goes to that same activity object.
 */
using UnityEngine;
using Obdatec.Extend;

namespace Obdatec
{
    public class AndroidBridge : Singleton<AndroidBridge>
    {
        private AndroidJavaObject curActivity;

        private AndroidBridge() { }

        public override void OnSingletonInit()
        {
            AndroidJavaClass jcA = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            curActivity = jcA.GetStatic<AndroidJavaObject>("currentActivity");
            if (curActivity == null)
            {
                throw new System.Exception("AndroidManger curActivity is null !");
            }
        }

        public void CallFun(string funName)
        {
            curActivity.Call(funName);
        }

        public void CallFun(string funName, params object[] args)
        {
            curActivity.Call(funName, args);
        }

        public ReturnType CallFun<ReturnType>(string funName, params object[] args)
        {
            return curActivity.Call<ReturnType>(funName, args);
        }
    }
}
