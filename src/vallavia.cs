/*
 * Persistent singleton that initializes four manager singletons once and routes rewarded ads to
 * game rewards. showRewardedVideo maps a reward name to an ad placement and a callback. Each
 * callback ignores a false result and otherwise starts decoration, plays the mystery box
 * animation, or adds 100 gems through gameManagerScript. That field is assigned from outside and
 * used without a null check, so it must be set before a reward fires.
 */
using UnityEngine;
using Obdatec;
using Wb.Extend;
public class vallavia : MonoBehaviour
{
    public static vallavia instance;

    public string rewardedVideoFor;    

    public bool firstSession;

    public bool boughtNoAds;

    public gameManager gameManagerScript;

    GameObject goGameManager;

    void Awake()
    {
        Debug.Log("Awake");
        // The first instance claims the static slot; any later copy destroys its own GameObject
        // and returns before the init calls.
        if (instance == null)
            instance = this;
        else if (this != instance)
        {
            Debug.Log("instance != this");
            Destroy(gameObject);
            return;
        }

        //Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(gameObject);
        ADManager.Instance.init();
        XyxManager.Instance.init();
        PayManager.Instance.init();
        TjManager.Instance.init();
    }

    public void showInterstitial() {
    }

    void DecorationCallBack(bool isTrue){
        Debug.Log("isTrue" + isTrue);
        if (!isTrue)
        {
            return;
        }

        // give reward here
        gameManagerScript.StartCoroutine(gameManagerScript.decorateIceCream());
    }

    void MysteryBoxCallBack(bool isTrue){
        Debug.Log("isTrue" + isTrue);
        if (!isTrue)
        {
            return;
        }

        // give reward here
        gameManagerScript.playMysteryBoxAnimation();
    }

    void GemsCallBack(bool isTrue){
        Debug.Log("isTrue" + isTrue);
        if (!isTrue)
        {
            return;
        }

        // give reward here
        gameManagerScript.addGem(100);
    }

    /// <summary>
    /// An unknown reward name opens no ad, but rewardedVideoFor is still overwritten.
    /// </summary>
    public void showRewardedVideo(string reward)
    {
        Debug.Log("rewardedVideoFor");
        rewardedVideoFor = reward;
        if (reward == "decoration")
        {
            Debug.Log("decoration");
            MonoSingleton<ADManager, ADBase>.Instance.OpenAd("gold_mfzs", DecorationCallBack);
            return;
        }
        else if (reward == "mysteryBox")
        {
            Debug.Log("mysteryBox");
            MonoSingleton<ADManager, ADBase>.Instance.OpenAd("double_mfzs", MysteryBoxCallBack);
            return;
        }
        else if (reward == "gems")
        {
            Debug.Log("gems");
            MonoSingleton<ADManager, ADBase>.Instance.OpenAd("home_mfzs", GemsCallBack);
            return;
        }
    }

    /// <summary>
    /// "hide" freezes time and mutes audio, "show" restores both, and any other value changes
    /// nothing.
    /// </summary>
    void gameState(string param)
    {
        if (param == "hide")
        {
            Time.timeScale = 0;
            AudioListener.volume = 0;
        }
        else if (param == "show")
        {
            Time.timeScale = 1;
            AudioListener.volume = 1;
        }
    }

    public void CheckAdAndOpenAd(string adName)
    {
        // Skips silently when the named ad isn't ready; otherwise the result goes to CallBack.
        if (!MonoSingleton<ADManager, ADBase>.Instance.IsAdReady(adName))
        {
            return;
        }
        MonoSingleton<ADManager, ADBase>.Instance.OpenAd(adName, CallBack);
    }

    void CallBack(bool isTrue)
    {
    }

    void giveReward()
    {

    }
}
