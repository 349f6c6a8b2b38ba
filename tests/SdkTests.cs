// One test for each public service of the SDK layer, called as the game and the native side call it, then
// the rules its calls rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obdatec;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SdkTests
{
    [Fact]
    public void ADManager_OnTheDesktopReportsSuccessAtOnceAndRestoresSound()
    {
        // Off Android OpenAd answers true at once and sets volume to 1; a later VideoCallBack
        // finds no waiting callback. On WindowsPlayer the call no longer answers at once, a banner
        // adds nothing, and the false result delivers the second entry.
        Play.Start();
        var results = new List<bool>();
        AudioListener.volume = 0.5f;
        ADManager.Instance.OpenAd("gold_mfzs", results.Add);
        Assert.Equal(new[] { true }, results);
        Assert.Equal(1, AudioListener.volume);
        ADManager.Instance.VideoCallBack("gold_mfzs#true");
        Assert.Single(results);
        Application.platform = RuntimePlatform.WindowsPlayer;
        ADManager.Instance.OpenAd("banner");
        ADManager.Instance.OpenAd("gold_mfzs", results.Add);
        ADManager.Instance.VideoCallBack("gold_mfzs#false");
        Assert.Equal(new[] { true, false }, results);
    }

    [Fact]
    public void ADManager_OnAndroidChainsCallbacksPerAdUntilTheResult()
    {
        Play.Start(RuntimePlatform.Android);
        // Both callbacks for one ad name wait together and run in order on its result; volume is 0
        // while the ad is open and 1 after. A second result finds none left, and a message without
        // the '#' part throws IndexOutOfRangeException.
        Play.Answers["isAdReady"] = true;
        var results = new List<string>();
        ADManager.Instance.OpenAd("double_mfzs", ok => results.Add("a" + ok));
        ADManager.Instance.OpenAd("double_mfzs", ok => results.Add("b" + ok));
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(new object[] { "double_mfzs" }, Play.ArgsOf("openAd"));
        GameObject.Find("ADManager").SendMessage("VideoCallBack", "double_mfzs#false");
        Assert.Equal(new[] { "aFalse", "bFalse" }, results);
        Assert.Equal(1, AudioListener.volume);
        ADManager.Instance.VideoCallBack("double_mfzs#true");
        Assert.Equal(2, results.Count);
        Assert.Throws<IndexOutOfRangeException>(() => ADManager.Instance.VideoCallBack("double_mfzs"));
    }

    [Fact]
    public void ADManager_AdsThatAreNotReadyAreSkipped()
    {
        Play.Start(RuntimePlatform.Android);
        // With isAdReady false neither OpenAd nor CheckAdAndOpenAd reaches openAd, volume stays 1
        // and the triple button hides; once ready, CheckAdAndOpenAd opens the ad, but the callback
        // given earlier has not run.
        Play.Answers["isAdReady"] = false;
        bool called = false;
        ADManager.Instance.OpenAd("home_mfzs", ok => called = true);
        vallavia.instance.CheckAdAndOpenAd("home_mfzs");
        Assert.DoesNotContain("openAd", Play.Called);
        Assert.Equal(1, AudioListener.volume);
        Play.Do("showMatchPanel");
        Assert.False(Play.Shown("tripleBtn"));
        Play.Answers["isAdReady"] = true;
        vallavia.instance.CheckAdAndOpenAd("home_mfzs");
        Assert.Contains("openAd", Play.Called);
        Assert.False(called);
    }

    [Fact]
    public void ADManager_PositionedAdsAreScaledFromTheDesignSizeAndClosed()
    {
        Play.Start(RuntimePlatform.Android);
        // Size and position are scaled from the 720 × 1280 design size, here by 1.5: 300, 100, 10,
        // 20 become 450, 150, 15, 30. A design width of 0 divides by zero.
        ADManager.Instance.OpenAd("banner", 300, 100, 10, 20, 720, 1280);
        Assert.Equal(new object[] { "banner", 450, 150, 15, 30 }, Play.ArgsOf("openYsAd"));
        ADManager.Instance.CloseAd("banner");
        Assert.Equal(new object[] { "banner" }, Play.ArgsOf("closeAd"));
        Assert.Throws<DivideByZeroException>(() => ADManager.Instance.OpenAd("banner", 300, 100, 10, 20, 0, 1280));
    }

    [Fact]
    public void CoreManager_ForwardsToTheActivityOnAndroidWithANotificationMap()
    {
        Play.Fresh(RuntimePlatform.Android);
        // Activity answers come back unchanged; the notification delay arrives as a long (60000L)
        // and the extras as a java.util.HashMap filled through put calls.
        CoreManager.Instance.init();
        Play.Answers["getChannel"] = "huawei";
        Play.Answers["getNetState"] = 3;
        Assert.Equal("huawei", CoreManager.Instance.GetChannel());
        Assert.Equal(3, CoreManager.Instance.GetNetState());
        CoreManager.Instance.SumbitRankData("u1", 4, 900, 10, 20);
        Assert.Equal(new object[] { "u1", 4, 900, 10, 20 }, Play.ArgsOf("sumbitRankData"));
        CoreManager.Instance.NotifyNotification(7, "come back", 60000, 1, new Dictionary<string, string> { ["k"] = "v" });
        object[] args = Play.ArgsOf("notifyNotification");
        Assert.Equal(new object[] { 7, "come back", 60000L, 1 }, args.Take(4));
        Assert.Equal("java.util.HashMap", ((AndroidJavaObject)args[4]).className);
        Assert.Contains(AndroidJavaObject.calls, c => c.className == "java.util.HashMap" && c.method == "put" && (string)c.args[0] == "k" && (string)c.args[1] == "v");
    }

    [Fact]
    public void CoreManager_OffAndroidGivesTheBaseDefaults()
    {
        Play.Fresh();
        // Without an activity the getters give -1, true and an empty channel string, and no JNI
        // call is logged.
        CoreManager.Instance.init();
        Assert.Equal(-1, CoreManager.Instance.GetNetState());
        Assert.True(CoreManager.Instance.GetAuditSwitch());
        Assert.Equal("", CoreManager.Instance.GetChannel());
        Assert.Empty(AndroidJavaObject.calls);
    }

    [Fact]
    public void CheckSignature_FailsWithoutStTxtOrWithAnotherSignature()
    {
        Play.Fresh(RuntimePlatform.Android);
        CoreManager.Instance.init();
        // The activity reports A1B2; the check fails both with no st.txt and with st.txt holding
        // another value. The 0.2 s waits give each check frames to finish before the next starts.
        Play.Answers["getSignature"] = "A1B2";
        var outcome = new List<string>();
        CoreManager.Instance.CheckSignature(() => outcome.Add("ok"), () => outcome.Add("fail"));
        Play.Do("wait 0.2");
        Directory.CreateDirectory(Application.streamingAssetsPath);
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "st.txt"), "FFFF");
        CoreManager.Instance.CheckSignature(() => outcome.Add("ok"), () => outcome.Add("fail"));
        Play.Do("wait 0.2");
        Assert.Equal(new[] { "fail", "fail" }, outcome);
    }

    [Fact]
    public void AndroidBridge_CallsTheActivityByNameAndThrowsWithoutOne()
    {
        Play.Fresh();
        // Off Android CallFun throws a plain Exception; on Android it calls the activity by name,
        // and the generic form returns the answer as the asked type.
        Assert.Throws<Exception>(() => AndroidBridge.Instance.CallFun("openRank"));
        Play.Fresh(RuntimePlatform.Android);
        Play.Answers["getVideoLimitOpenNum"] = 3;
        AndroidBridge.Instance.CallFun("openRank");
        Assert.Equal(3, AndroidBridge.Instance.CallFun<int>("getVideoLimitOpenNum"));
        Assert.Equal(new[] { "openRank", "getVideoLimitOpenNum" }, Play.Called);
    }

    [Fact]
    public void Facades_ReachTheActivityWithTheirNamesAndArguments()
    {
        Play.Fresh(RuntimePlatform.Android);
        // After init, each facade reaches the activity with the same names and arguments in call
        // order; IsSupportExit is false because no answer is set.
        foreach (var init in new Action[] { PayManager.Instance.init, TjManager.Instance.init, XyxManager.Instance.init }) init();
        Play.Answers["isHaveIconPushItem"] = true;
        TjManager.Instance.TJCustomEvent("e", "l");
        TjManager.Instance.StartLevel("L_3");
        TjManager.Instance.FinishLevel("L_3", "win");
        Assert.True(XyxManager.Instance.IsHaveIconPushItem());
        XyxManager.Instance.PushToEnablePushData(2, "adlist");
        Assert.False(PayManager.Instance.IsSupportExit());
        Assert.Equal(new[] { "TJCustomEvent", "startLevel", "finishLevel", "isHaveIconPushItem", "pushToEnablePushData", "isSupportExit" }, Play.Called);
        Assert.Equal(new object[] { "L_3", "win" }, Play.ArgsOf("finishLevel"));
        Assert.Equal(new object[] { 2, "adlist" }, Play.ArgsOf("pushToEnablePushData"));
    }

    [Fact]
    public void PushItem_ShowsAnEntryReportsItRotatesOnClickAndGivesItBackOnDestroy()
    {
        Play.Fresh(RuntimePlatform.Android);
        string image = Path.Combine(Application.persistentDataPath, "tile.png");
        Directory.CreateDirectory(Application.persistentDataPath);
        // The icon is a real 48 × 32 PNG written through ES2; getEnablePushIndex hands out 0, then
        // 1, then -1, and getPushData builds entry JSON pointing at that file.
        File.WriteAllBytes(image, ES2Image(48, 32));
        var free = new Queue<int>(new[] { 0, 1 });
        Play.Answers["getEnablePushIndex"] = (Func<object[], object>)(a => free.Count > 0 ? free.Dequeue() : -1);
        Play.Answers["getPushData"] = (Func<object[], object>)(a => "{\"icon\":\"" + image + "\",\"adShowUrl\":\"show/" + a[0] + "\"}");
        Play.Load();
        // After load the tile shows the icon at full scale, reports exposure for index 0 and
        // caches one file.
        Play.Do("wait 0.2");
        GameObject tile = Play.Find("pushItem");
        Assert.Equal(48, tile.GetComponent<RawImage>().texture.width);
        Assert.Equal(Vector3.one, tile.transform.localScale);
        Assert.Equal(new object[] { "show/0", image }, Play.ArgsOf("exposure"));
        Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "ImageCache")));

        // A click reports handleClick, gives index 0 back through pushToEnablePushData and shows
        // index 1.
        Play.Do("click pushItem", "wait 0.2");
        Assert.Equal(new object[] { "show/0", image }, Play.ArgsOf("handleClick"));
        Assert.Equal(new object[] { 0, "adlist" }, Play.ArgsOf("pushToEnablePushData"));
        Assert.Equal(new object[] { "show/1", image }, Play.ArgsOf("exposure"));

        // Reloading destroys the tile, giving index 1 back; the new tile finds no free index and
        // stays off.
        Play.Load();
        Assert.Equal(new object[] { 1, "adlist" }, Play.ArgsOf("pushToEnablePushData"));
        Assert.False(Play.Find("pushItem").activeSelf);
    }

    /// <summary>
    /// Makes real PNG bytes of the given size by saving a blank texture through ES2 into the save
    /// folder and reading the file back.
    /// </summary>
    static byte[] ES2Image(int width, int height)
    {
        ES2.SaveImage(new Texture2D(width, height), "source.png");
        return File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "source.png"));
    }
}
