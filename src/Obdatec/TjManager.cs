/*
 * Forwards analytics calls, custom events with a label and level starts and finishes, to a
 * platform implementation that init picks once. On Android each call becomes a named native call
 * through AndroidBridge; elsewhere the base class's empty methods drop it. The facade methods use
 * mInterface directly, so init must run before any of them.
 */
using UnityEngine;

namespace Obdatec
{
    /// <summary>
    /// Analytics facade: custom events and level start and finish, reported by the native layer.
    /// </summary>
    public class TjManager : MonoSingleton<TjManager, TjBase>
    {
        public void init()
        {
            if (mInterface == null)
            {
                // A second init keeps the first choice, since a set interface is not replaced.
                mInterface = Application.platform == RuntimePlatform.Android ? new TjAndroid() : new TjPc();
            }
        }

        public void TJCustomEvent(string eventId, string label)
        {
            mInterface.TJCustomEvent(eventId, label);
        }

        public void StartLevel(string level)
        {
            mInterface.StartLevel(level);
        }

        public void FinishLevel(string level, string reason)
        {
            mInterface.FinishLevel(level, reason);
        }
    }

    /// <summary>
    /// Defaults for a platform with no native layer: events are dropped.
    /// </summary>
    public abstract class TjBase
    {
        public virtual void TJCustomEvent(string eventId, string label) { }
        public virtual void StartLevel(string level) { }
        public virtual void FinishLevel(string level, string reason) { }
    }

    internal class TjAndroid : TjBase
    {
        public override void TJCustomEvent(string eventId, string label)
        {
            // TJCustomEvent keeps its casing on the native side, while the level calls start lower
            // case.
            AndroidBridge.Instance.CallFun("TJCustomEvent", eventId, label);
        }

        public override void StartLevel(string level)
        {
            AndroidBridge.Instance.CallFun("startLevel", level);
        }

        public override void FinishLevel(string level, string reason)
        {
            AndroidBridge.Instance.CallFun("finishLevel", level, reason);
        }
    }

    internal class TjPc : TjBase
    {
    }
}
