/*
 * Routes ad requests to the platform implementation chosen by init and matches asynchronous
 * results back to their callers. OpenAd stores a callback per ad name in callFunDt, and the
 * platform shows the ad. A result string "name#bool" then arrives at VideoCallBack, which invokes
 * that name's callbacks and removes them. init must run before the other calls, since each one
 * forwards to mInterface.
 */
using System.Collections.Generic;
using UnityEngine;
using Obdatec.Extend;

namespace Obdatec
{
    public class ADManager : MonoSingleton<ADManager, ADBase>
    {
        /// <summary>
        /// Callbacks are keyed by ad name. A second OpenAd for the same name before its result
        /// combines the delegates, so one result runs both.
        /// </summary>
        private Dictionary<string, System.Action<bool>> callFunDt = new Dictionary<string, System.Action<bool>>();

        public void init()
        {
            if (mInterface == null)
            {
                // Every platform other than Android, including the editor, gets ADPc.
                mInterface = Application.platform == RuntimePlatform.Android ? new ADAndroid() : new ADPc();
            }
        }

        private void AddCallBackFun(string adName, System.Action<bool> callBackFun)
        {
            if (callBackFun == null)
            {
                throw new System.Exception("AddCallBackFun callBackFun is null !");
            }

            if (callFunDt.ContainsKey(adName))
            {
                callFunDt[adName] += callBackFun;
            }
            else
            {
                callFunDt.Add(adName, callBackFun);
            }
        }

        public void OpenAd(string adName, System.Action<bool> callBackFun = null)
        {
            Debug.Log("ADManger OpenAd : " + adName);
            // On a Windows player a given callback is only stored; nothing is shown and no result
            // arrives unless VideoCallBack is called.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (callBackFun != null)
                    AddCallBackFun(adName, callBackFun);
                return;
            }
            if (!IsAdReady(adName))
            {
                return;
            }
            if (callBackFun != null)
            {
                // The callback is registered before the ad opens, so a result delivered
                // synchronously, as ADPc does, still finds it. Sound is muted only when a callback
                // is given, but VideoCallBack calls Sound.SoundOpen on every result.
                AddCallBackFun(adName, callBackFun);
                Sound.SoundMute();
            }
            mInterface.OpenAd(adName);
        }

        public void OpenAd(string adName, int width, int height, int x, int y)
        {
            mInterface.OpenAd(adName, width, height, x, y);
        }

        public void OpenAd(string adName, int width, int height, int x, int y, int WINSIZE_Width, int WINSIZE_Height)
        {
            // Scales from a design resolution by multiplying before the integer division. A width
            // of 300 designed for 720, on a 1080-wide screen, gives 300*1080/720 = 450. A zero
            // design size throws DivideByZeroException.
            int w = width * Screen.width / WINSIZE_Width;
            int h = height * Screen.height / WINSIZE_Height;
            int _x = x * Screen.width / WINSIZE_Width;
            int _y = y * Screen.height / WINSIZE_Height;
            OpenAd(adName, w, h, _x, _y);
        }

        public void CloseAd(string adName)
        {
            Debug.Log("ADManger CloseAd : " + adName);
            mInterface.CloseAd(adName);
        }

        public bool IsAdReady(string adName)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                Debug.Log("Application.platform == RuntimePlatform.WindowsEditor");
                return true;
            }
            return mInterface.IsAdReady(adName);
        }

        public bool IsAdBeOpenInLevel(string adName, int level)
        {
            return mInterface.IsAdBeOpenInLevel(adName, level);
        }

        public void VideoCallBack(string param)
        {
            Sound.SoundOpen();
            // Expects "name#true" or "name#false". Without a '#', sArray[1] throws, and text that
            // isn't a boolean makes Convert.ToBoolean throw FormatException. Results for names
            // with no stored callback are ignored.
            string[] sArray = param.Split('#');
            string adName = sArray[0];
            bool result = System.Convert.ToBoolean(sArray[1]);

            if (callFunDt.ContainsKey(adName))
            {
                callFunDt[adName](result);
                callFunDt[adName] = null;
                callFunDt.Remove(adName);
            }
        }

        public string GetAdPositionParam(string adName, string param)
        {
            return mInterface.GetAdPositionParam(adName, param);
        }

        public bool IsAdTypeExist(string adName)
        {
            return mInterface.IsAdTypeExist(adName);
        }

        public int GetVideoLimitOpenNum()
        {
            return mInterface.GetVideoLimitOpenNum();
        }
    }
}
