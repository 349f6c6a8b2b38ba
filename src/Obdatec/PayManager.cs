using UnityEngine;

namespace Obdatec
{
    /// <summary>
    /// The channel's pay SDK services that the game uses: its exit dialog and its more-games page.
    /// </summary>
    public class PayManager : MonoSingleton<PayManager, PayBase>
    {
        public void init()
        {
            if (mInterface == null)
            {
                mInterface = Application.platform == RuntimePlatform.Android ? new PayAndroid() : new PayPc();
            }
        }

        public bool IsSupportExit()
        {
            return mInterface.IsSupportExit();
        }

        public void OpenExitGame()
        {
            mInterface.OpenExitGame();
        }

        public void OpenMoreGame()
        {
            mInterface.OpenMoreGame();
        }
    }

    /// <summary>
    /// Defaults for a platform with no native layer: the channel has no exit dialog.
    /// </summary>
    public abstract class PayBase
    {
        public virtual bool IsSupportExit() { return false; }
        public virtual void OpenExitGame() { }
        public virtual void OpenMoreGame() { }
    }

    internal class PayAndroid : PayBase
    {
        public override bool IsSupportExit()
        {
            return AndroidBridge.Instance.CallFun<bool>("isSupportExit");
        }

        public override void OpenExitGame()
        {
            AndroidBridge.Instance.CallFun("openExitGame");
        }

        public override void OpenMoreGame()
        {
            AndroidBridge.Instance.CallFun("openMoreGame");
        }
    }

    internal class PayPc : PayBase
    {
    }
}
