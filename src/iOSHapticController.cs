using UnityEngine;
using CandyCoded.HapticFeedback;

/// <summary>
/// Passes the game's haptic triggers to the device only while the player's setting is on.
/// </summary>
public class iOSHapticController : MonoBehaviour
{
    public static iOSHapticController instance;
    public bool toggle;

    void Awake()
    {
        instance = this;
    }

    public void TriggerImpactLight()
    {
        if (toggle)
            HapticFeedback.LightFeedback();
    }

    public void TriggerImpactMedium()
    {
        if (toggle)
            HapticFeedback.MediumFeedback();
    }

    public void TriggerImpactHeavy()
    {
        if (toggle)
            HapticFeedback.HeavyFeedback();
    }

    public void TriggerNotificationSuccess()
    {
        if (toggle)
            HapticFeedback.SuccessFeedback();
    }
}
