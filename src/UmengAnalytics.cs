/*
 * Reports level starts and completions as custom events through TjManager and measures level time
 * in milliseconds. LevelEnter sends the start events and resets the timer, and LevelStatus("1")
 * sends the time elapsed since then.
 */
using System;
using UnityEngine;
using Obdatec;

public class UmengAnalytics: MonoBehaviour
{
    /// <summary>
    /// Both are UTC, as LevelEnter and TimeOff set them; a duration read before LevelEnter counts
    /// from this object's creation.
    /// </summary>
    DateTime dt1 = DateTime.UtcNow;
    DateTime dt2 = DateTime.UtcNow;
    public static UmengAnalytics instance;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public double TimeOff()
    {
        dt2 = DateTime.UtcNow;
        // Gives the milliseconds since the last LevelEnter. Finishing 42.5 s after LevelEnter
        // gives 42500, which is sent as the string "42500".
        return (dt2 - dt1).TotalMilliseconds;
    }

    /**
     * 关卡开始
     */
    public void LevelEnter(int level)
    {
        TjManager.Instance.TJCustomEvent("L_"+level, "关卡"+level);
        TjManager.Instance.StartLevel("L_"+level);
        LevelStatus("0");
        LevelDurationInit("0");
        // The timer is reset after the start events are sent, so the time they take isn't counted
        // in the level duration.
        dt1 = DateTime.UtcNow;
    }

    public void LevelStatus(string status)
    {
        TjManager.Instance.TJCustomEvent("um_ plus_game_level_game_status", status ?? "");
        if(status == "1")
        {
            LevelDurationEnd();
        }
    }

    public void LevelDurationInit(string time)
    {
        TjManager.Instance.TJCustomEvent("um_ plus_game_level_game_duration", time ?? "");
    }

    public void LevelDurationEnd()
    {
        TjManager.Instance.TJCustomEvent("um_ plus_game_level_game_duration", TimeOff().ToString());
    }
}
