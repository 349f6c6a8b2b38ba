// One test for each thing the game does, played as the player or the native side would.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CandyCoded.HapticFeedback;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test opens with Play.Fresh or Play.Start, which reset the engine, the Android answers and
/// the haptic log and point saves at a new folder, so no save or scene object carries over between
/// tests.
/// </summary>
public class GameTests
{
    [Fact]
    public void StartLevel_FirstRunSavesDefaultsAndSavedProgressIsLoaded()
    {
        // Play.Start on an empty folder runs a first start: the first-run flag is written, cone 0
        // is the only unlocked cone and haptics begin on.
        gameManager gm = Play.Start();
        Assert.True(ES2.Exists("firstTime"));
        Assert.Equal(new List<int> { 0 }, ES2.LoadList<int>("unlockedCones"));
        Assert.True(iOSHapticController.instance.toggle);
        Assert.Equal("关卡1", Play.Text("levelLabel"));
        Assert.Equal(new[] { "香草", "巧克力", "草莓" }, new[] { 0, 1, 2 }.Select(i => Play.Text("flavorLabel_" + i)));
        // The tap's first child takes the tapColor of the flavour in its name, here flavorData[1]
        // for tap_1.
        Assert.Equal(gm.dispenerScript._flavorConfig.flavorData[1].tapColor, Play.Find("tap_1").transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
        Assert.NotNull(gm.targetImg.sprite);
        Assert.Equal("200", Play.Text("costLabel"));

        // Writing saves and calling Play.Load rebuilds scene 0 over the same folder, so the checks
        // below show each key is read back; a deleted haptic key turns haptics off, and 1500 money
        // prints as 1.5K.
        ES2.Save(2, "level");
        ES2.Save(1500.0, "money");
        ES2.Save(150.0, "gem");
        ES2.Save(4, "equippedCone");
        ES2.Delete("haptic");
        Play.Load();
        Assert.Equal("关卡2", Play.Text("levelLabel"));
        Assert.Equal("1.5K", Play.Text("moneyLabel"));
        Assert.Equal("150", Play.Text("gemLabel"));
        Assert.True(Play.Shown("cone_4"));
        Assert.False(iOSHapticController.instance.toggle);
        // With only cone 0 owned, 150 gems cover the cheapest locked cone, 100 on the first shop
        // page, so the alert is lit.
        Assert.True(Play.Find("coneShopAlert").activeSelf);
        Assert.Equal(new[] { "巧克力", "薄荷", "芒果" }, new[] { 0, 1, 2 }.Select(i => Play.Text("flavorLabel_" + i)));
    }

    [Fact]
    public void ProceduralLevel_PastTheLastUsesATemplateWithDistinctFlavoursAndRecolouredTarget()
    {
        // Level 9 sends the manager down the procedural path, which draws three flavour indices
        // into proceduralFlavors.
        Play.Fresh();
        ES2.Save(9, "level");
        gameManager gm = Play.Load();
        Assert.True(gm.proceduralLvl);
        Assert.Equal(3, gm.proceduralFlavors.Distinct().Count());
        List<flavorData> flavors = gm.dispenerScript._flavorConfig.flavorData;
        Assert.Equal(gm.proceduralFlavors.Select(f => flavors[f].flavorNameCN), new[] { 0, 1, 2 }.Select(i => Play.Text("flavorLabel_" + i)));
        // The target is the levelId model with the (Clone) suffix; child i must carry the cream
        // colour of the i-th drawn flavour, so the model is recoloured to the draw.
        Transform target = Play.Find("iceCream_" + gm.levelId + "(Clone)").transform;
        for (int i = 0; i < 3; i++)
            Assert.Equal(flavors[gm.proceduralFlavors[i]].creamColor, target.GetChild(i).GetComponent<MeshRenderer>().material.color);
    }

    [Fact]
    public void Pour_StreamsCreamIntoStrandsWhileTheTapOrbitsAndTheLevelFills()
    {
        gameManager gm = Play.Start();
        // Taken before pouring so the later inequality shows the tap has moved.
        Vector3 tapAt = gm.dispenerScript.creamTap.position;
        Play.Do("startPouring 0");
        AudioSource pourSound = Play.Find("SoundManager").GetComponents<AudioSource>()[1];
        Assert.True(pourSound.isPlaying);
        // Tap 0 pours alone for 2.2 s, enough to pass 90 on its target, then tap 1 joins for 0.5 s
        // and gets just over 5, with the level bar past 0.3.
        Play.Do("wait 2.2", "startPouring 1", "wait 0.5");
        CreamDispenser d = gm.dispenerScript;
        Assert.True(d.dispenserRotations >= 1);
        Assert.NotEqual(tapAt, d.creamTap.position);
        Assert.True(d.armRadius < 0.81f);
        Assert.True(gm.curTargets[0] > 90 && gm.curTargets[1] > 5);
        Assert.True(gm.levelProgressBar.fillAmount > 0.3f);
        // Height follows 2 − thickness × (full turns + covered angle / 360): with thickness 0.1,
        // one turn and 180° covered it is 2 − 0.1 × 1.5 = 1.85, checked to two decimals.
        Assert.Equal(2 - d.thickness * (d.dispenserRotations + d.coveredAngle / 360), d.height, 2);
        Assert.True(Play.Find("star_0").transform.GetChild(0).gameObject.activeSelf);
        Assert.Contains("light", HapticFeedback.given);
        // The newest strand is the dispenser's last child; while both taps pour, its material
        // holds tap 0's cream colour as _Color1 and tap 1's as _Color2.
        Transform strand = d.transform.GetChild(d.transform.childCount - 1);
        Material mixed = strand.GetComponent<MeshRenderer>().material;
        Assert.Equal(d._flavorConfig.flavorData[0].creamColor, mixed.GetColor("_Color1"));
        Assert.Equal(d._flavorConfig.flavorData[1].creamColor, mixed.GetColor("_Color2"));
        Assert.True(d.transform.GetChild(2).GetComponent<MeshFilter>().mesh.triangles.Length > 0);
        // Particle 0 of the first strand stays at height 0 while particle 100 is above 0.1, so the
        // strand rises from its first particle.
        Assert.Equal(0, d.strands[0].Particles[0].transform.position.y, 3);
        Assert.True(d.strands[0].Particles[100].transform.position.y > 0.1f);
        Play.Do("stopPouring 0", "stopPouring 1");
        Assert.False(pourSound.isPlaying);
        Assert.False(d.IsPouring);
    }

    [Fact]
    public void LevelComplete_FillsTheMysteryBoxThenShowsTheMatchPanel()
    {
        Play.Start();
        // PourLevel pours tap 0 for 7 s and waits 2 s; on a fresh save the mystery counter goes
        // from 0 to 1, one of five steps, 20%.
        Play.PourLevel();
        Assert.Contains("success", HapticFeedback.given);
        Assert.True(Play.Shown("mysteryPanel"));
        Assert.Equal("20%", Play.Text("mysteryBoxProgressLabel"));
        Assert.Equal(1, ES2.Load<int>("mysterBoxCount"));
        // Next and 2.5 s bring the match panel. A 33% match pays 33% of the 200 level cost, 66.6,
        // shown as +66; the triple offer is three times that, 199.8, shown as +200.
        Play.Do("click mysteryNextBtn", "wait 2.5");
        Assert.True(Play.Shown("matchPanel"));
        Assert.Equal("相似度 33%", Play.Text("matchLabel"));
        Assert.Equal("+66", Play.Text("collectLabel"));
        Assert.Equal("+200", Play.Text("tripleCollectLabel"));
        Assert.True(Play.Find("matchStar_0").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Play.Find("matchStar_1").transform.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void Collect_CustomerTakesTheIceCreamPaysAndTheNextLevelLoads()
    {
        gameManager gm = Play.Start();
        Play.PourLevel();
        // Collect and 1 s later the active customer, one of the three under customers, has its
        // pickup flag set; the pickup line hands the cone over.
        Play.Do("click mysteryNextBtn", "wait 2.5", "click collectBtn", "wait 1");
        Transform customer = Enumerable.Range(0, 3).Select(gm.customers.GetChild).First(c => c.gameObject.activeSelf);
        Assert.True(customer.GetComponent<Animator>().GetBool("pickup"));
        Play.Do("pickup");
        Transform hand = customer.Find("hand");
        Transform cone = hand.GetChild(0);
        // The handed cone keeps its name cone_0, the equipped cone, and brings its cream skins,
        // all disabled.
        Assert.Equal("cone_0", cone.name);
        Assert.DoesNotContain(cone.GetComponentsInChildren<CreamSkin>(), s => s.enabled);
        Assert.True(cone.GetComponentsInChildren<CreamSkin>().Length > 0);
        // Four more seconds end the level: level 2 is saved and loaded, and the 66.6 money is
        // saved and shown truncated as 66.
        Play.Do("wait 4");
        Assert.Equal(2, ES2.Load<int>("level"));
        Assert.Equal(66.6, ES2.Load<double>("money"), 0);
        Assert.Equal("关卡2", Play.Text("levelLabel"));
        Assert.Equal("66", Play.Text("moneyLabel"));
    }

    [Fact]
    public void Decorate_RewardedVideoSpawnsADecorationSavesTheGallerySlotAndPaysSixTimes()
    {
        Play.Start();
        Play.PourLevel();
        // Off Android the rewarded ad succeeds at once, as SdkTests shows, so the decoration
        // exists straight away.
        Play.Do("click mysteryNextBtn", "wait 2.5", "click tripleBtn");
        Assert.Contains(Engine.Objects, o => o.name.StartsWith("decoration_"));
        Play.Do("wait 2.5");
        // After 2.5 s gallery slot 0 holds coneID 0 and a 1024-pixel-wide image; seven seconds
        // later money is 200, the triple amount.
        Assert.True(ES2.Exists("galleryData_0"));
        Assert.Equal(0, ES2.Load<int>("galleryData_0?tag=coneID"));
        Assert.Equal(1024, ES2.LoadImage("galleryImg_0.png").width);
        Play.Do("wait 7");
        Assert.Equal(200, ES2.Load<double>("money"), 0);
    }

    [Fact]
    public void MysteryBox_OpensAtTheFifthLevelCreditsGemsAndDoublesThem()
    {
        Play.Fresh();
        // Four counted levels make this one the fifth: the counter resets to 0 and the progress
        // label is empty.
        ES2.Save(4, "mysterBoxCount");
        gameManager gm = Play.Load();
        Play.PourLevel();
        Assert.Equal("", Play.Text("mysteryBoxProgressLabel"));
        Assert.Equal(0, ES2.Load<int>("mysterBoxCount"));
        // Open starts the box animator; spawnGems credits 10 to 19 gems (InRange is inclusive),
        // and double adds the same again, saves it and hides the button.
        Play.Do("click mysteryOpenBtn");
        Assert.True(gm.mysteryBoxT.GetComponent<Animator>().enabled);
        Assert.True(Play.Shown("mysteryDoubleBtn"));
        Play.Do("spawnGems", "wait 2");
        double first = gm.gem;
        Assert.InRange(first, 10, 19);
        Play.Do("click mysteryDoubleBtn", "wait 2");
        Assert.Equal(2 * first, gm.gem);
        Assert.Equal(2 * first, ES2.Load<double>("gem"));
        Assert.False(Play.Shown("mysteryDoubleBtn"));
    }

    [Fact]
    public void FreeGems_RewardedVideoGivesAHundred()
    {
        Play.Start();
        Play.Do("click gemsBtn");
        Assert.Equal(100, ES2.Load<double>("gem"));
        Assert.Equal("100", Play.Text("gemLabel"));
    }

    [Fact]
    public void ConeShop_UnlocksARandomConeOfThePageAndEquipsIt()
    {
        Play.Fresh();
        // 250 gems pay for one cone at 100 on page one and one at 150 on page two, ending at
        // exactly 0.
        ES2.Save(250.0, "gem");
        gameManager gm = Play.Load();
        Play.Do("show shopPanel");
        Assert.Equal("普通", Play.Text("tierLabelColored"));
        Assert.Equal("100", Play.Text("shopCostLabel"));
        Assert.True(Play.Get<Button>("costBtn").interactable);
        Play.Do("click costBtn", "wait 3");
        List<int> unlocked = ES2.LoadList<int>("unlockedCones");
        // The new cone is the last entry of the saved list; page one holds cones 0 to 8 and 0 is
        // owned, so it lies in 1..8, and it is equipped at once.
        int prize = unlocked.Last();
        Assert.InRange(prize, 1, 8);
        Assert.Equal(150, gm.gem);
        Assert.Equal(prize, ES2.Load<int>("equippedCone"));
        Transform item = Play.Find("item_" + prize).transform;
        Assert.False(item.GetChild(1).gameObject.activeSelf);
        Assert.True(item.GetChild(2).gameObject.activeSelf);
        // Clicking owned cone 0 equips it; clicking item_9, still locked, leaves the equipped cone
        // at 0.
        Play.Do("click item_0");
        Assert.Equal(0, ES2.Load<int>("equippedCone"));
        Play.Do("click item_9");
        Assert.Equal(0, ES2.Load<int>("equippedCone"));
        // Page two shows another tier at 150 and draws from cones 9 to 17.
        Play.Do("click nextPageBtn");
        Assert.Equal("稀有", Play.Text("tierLabelColored"));
        Assert.Equal("150", Play.Text("shopCostLabel"));
        Play.Do("click costBtn", "wait 3");
        Assert.InRange(ES2.Load<int>("equippedCone"), 9, 17);
        Assert.Equal(0, gm.gem);
    }

    [Fact]
    public void BackgroundUpgrade_ChargesShowsTheNextElementAndUpdatesTheButton()
    {
        Play.Fresh();
        // Prices grow by a fifth: 200, 240, 288. 500 pays the first, leaving 300, saving bg 1 and
        // showing bg_0; 300 covers 240, so the button stays on, and paying it leaves 60, below
        // 288, so it turns off.
        ES2.Save(500.0, "money");
        Play.Load();
        Play.Do("click shopUpgradeBtn");
        Assert.Equal(300, ES2.Load<double>("money"));
        Assert.Equal(1, ES2.Load<int>("bg"));
        Assert.True(Play.Find("bg_0").activeSelf);
        Assert.Equal("240", Play.Find("shopUpgradeBtn").transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(Play.Get<Button>("shopUpgradeBtn").interactable);
        Play.Do("click shopUpgradeBtn");
        Assert.False(Play.Get<Button>("shopUpgradeBtn").interactable);
    }

    [Fact]
    public void Haptics_ReachTheDeviceOnlyWhileOn()
    {
        Play.Start();
        // The first click turns haptics off and deletes the key, so the gems click logs nothing;
        // the second turns them on and the same click logs one medium haptic.
        Play.Do("click hapticBtn", "click gemsBtn");
        Assert.False(ES2.Exists("haptic"));
        Assert.Empty(HapticFeedback.given);
        Play.Do("click hapticBtn", "click gemsBtn");
        Assert.True(ES2.Exists("haptic"));
        Assert.Equal(new[] { "medium" }, HapticFeedback.given);
    }

    [Fact]
    public void Gallery_ListsSavedSlotsAndShowsOneWithItsConeDecorationAndColours()
    {
        Play.Fresh();
        // Slot 0 is stored as tagged keys under galleryData_0 plus galleryImg_0.png, the same keys
        // a decorated level writes.
        ES2.Save(2, "galleryData_0?tag=creamID");
        ES2.Save(1, "galleryData_0?tag=decorationID");
        ES2.Save(5, "galleryData_0?tag=coneID");
        ES2.Save(true, "galleryData_0?tag=procedural");
        ES2.Save(5, "galleryData_0?tag=color1");
        ES2.Save(4, "galleryData_0?tag=color2");
        ES2.Save(1, "galleryData_0?tag=color3");
        ES2.SaveImage(new Texture2D(1024, 1024), "galleryImg_0.png");
        gameManager gm = Play.Load();
        Play.Do("show galleryPanel");
        Assert.False(Play.Shown("galleryEmptyLabel"));
        // Opening the entry shows cone 5, decoration 1 and a copy of cream model 2 coloured from
        // the saved keys: color1 = 5 on children 0 and 3, color3 = 1 on child 2.
        Play.Do("click galleryItem(Clone)", "wait 1.1");
        Assert.True(Play.Shown("galleryDecorationPanel") && Play.Shown("decorationPanel"));
        Assert.True(Play.Shown("cone_5"));
        Assert.True(Play.Shown("decoration_1(Clone)"));
        Transform shown = Engine.Objects.Last(o => o.name == "iceCream_2(Clone)").transform;
        Assert.Equal(gm.dispenerScript._flavorConfig.flavorData[5].creamColor, shown.GetChild(0).GetComponent<MeshRenderer>().material.color);
        Assert.Equal(gm.dispenerScript._flavorConfig.flavorData[5].creamColor, shown.GetChild(3).GetComponent<MeshRenderer>().material.GetColor("_Color1"));
        Assert.Equal(gm.dispenerScript._flavorConfig.flavorData[1].creamColor, shown.GetChild(2).GetComponent<MeshRenderer>().material.color);
    }

    [Fact]
    public void Rating_ShownOnTheFifthSessionAndSavedWhenAnswered()
    {
        Play.Fresh();
        // Four saved sessions make this start the fifth, which shows the rating panel; yes saves
        // ratingGiven, opens one store link and closes the panel.
        ES2.Save(4, "sessionCount");
        Play.Load();
        Assert.True(Play.Shown("ratingPanel"));
        Play.Do("click rateYesBtn");
        Assert.True(ES2.Load<bool>("ratingGiven"));
        Assert.Single(Application.openedUrls);
        Assert.False(Play.Shown("ratingPanel"));
    }

    [Fact]
    public void RestartAndHome_ReloadTheScene()
    {
        gameManager first = Play.Start(RuntimePlatform.Android);
        // With an ad ready, restart opens the restart_game ad and reloads the scene, so the
        // manager found by tag is a new object; home reloads again.
        Play.Answers["isAdReady"] = true;
        Play.Do("click restartBtn");
        Assert.Equal("restart_game", Play.ArgsOf("openAd")[0]);
        Assert.NotSame(first, Play.Manager);
        gameManager second = Play.Manager;
        Play.Do("click homeBtn");
        Assert.NotSame(second, Play.Manager);
    }

    [Fact]
    public void Exit_ShowsOneExitPanelAndTheExitAd()
    {
        Play.Start();
        // A second Escape adds no second panel and cancel removes it; after going home and 1 s,
        // Escape again gives exactly one panel, and exit sets Application.quit.
        Play.Do("key Escape", "key Escape");
        Assert.Single(Engine.Objects, o => o.name == "ExitPanel(Clone)");
        Play.Do("click cancelBtn");
        Assert.DoesNotContain(Engine.Objects, o => o.name == "ExitPanel(Clone)");
        Play.Do("key Escape", "click homeBtn", "wait 1", "key Escape");
        Assert.Single(Engine.Objects, o => o.name == "ExitPanel(Clone)");
        Play.Do("click exitBtn");
        Assert.True(Application.quit);
    }

    [Fact]
    public void Exit_UsesTheChannelDialogWhereThePaySdkSupportsIt()
    {
        Play.Start(RuntimePlatform.Android);
        // When the channel answers isSupportExit, Escape calls openExitGame and opens the
        // exit_game ad instead of the game's own panel.
        Play.Answers["isSupportExit"] = true;
        Play.Answers["isAdReady"] = true;
        Play.Do("key Escape");
        Assert.Contains("openExitGame", Play.Called);
        Assert.Equal("exit_game", Play.ArgsOf("openAd")[0]);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "ExitPanel(Clone)");
    }

    [Fact]
    public void MoreGames_OpensTheChannelPage()
    {
        Play.Start(RuntimePlatform.Android);
        Play.Do("click moreGamesBtn");
        Assert.Contains("openMoreGame", Play.Called);
    }

    [Fact]
    public void Sound_BgmPlaysAndAudioIsMutedWhileAnAdWithACallbackIsOpen()
    {
        // Music is the first AudioSource. The gems ad mutes the listener until a VideoCallBack
        // message of ad name, '#', result; true restores volume and pays 100 gems.
        Play.Start(RuntimePlatform.Android);
        Assert.True(Play.Find("SoundManager").GetComponents<AudioSource>()[0].isPlaying);
        Play.Answers["isAdReady"] = true;
        Play.Do("click gemsBtn");
        Assert.Equal(0, AudioListener.volume);
        Play.Find("ADManager").SendMessage("VideoCallBack", "home_mfzs#true");
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(100, ES2.Load<double>("gem"));
    }

    [Fact]
    public void Analytics_LevelEnterStatusAndDurationReachTheActivity()
    {
        Play.Start(RuntimePlatform.Android);
        // Level entry sends a custom event of level key and label, then startLevel; the level's
        // end sends finishLevel with an empty second argument and a status event of 1.
        Assert.Equal(new object[] { "L_1", "关卡1" }, AndroidJavaObject.calls.First(c => c.method == "TJCustomEvent").args);
        Assert.Equal(new object[] { "L_1" }, Play.ArgsOf("startLevel"));
        Play.PourLevel();
        Play.Do("showMatchPanel", "click collectBtn", "wait 5");
        Assert.Equal(new object[] { "L_1", "" }, Play.ArgsOf("finishLevel"));
        Assert.Contains(AndroidJavaObject.calls, c => c.method == "TJCustomEvent" && (string)c.args[0] == "um_ plus_game_level_game_status" && (string)c.args[1] == "1");
    }

    [Fact]
    public void AppHiddenAndShown_PausesAndResumesTimeAndAudio()
    {
        Play.Start();
        // The native side drives pause through gameState messages: hide sets time scale and volume
        // to 0, show sets both back to 1.
        GameObject native = Play.Find("vallavia");
        native.SendMessage("gameState", "hide");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, AudioListener.volume);
        native.SendMessage("gameState", "show");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void SceneComponents_DoTheirPart()
    {
        Play.Start();
        // The active customer and its skin colour come out the same after Play.Load rebuilds the
        // scene.
        string customer = Engine.Objects.First(o => o.name.StartsWith("customer_") && o.activeSelf).name;
        Material skin = Play.Find(customer).transform.Find("body").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        Assert.NotNull(Play.Find(customer).transform.Find("emoji").GetComponent<Image>().sprite);
        Assert.Equal("冰淇淋工厂", Play.Text("title"));
        Play.Load();
        Assert.Equal(customer, Engine.Objects.First(o => o.name.StartsWith("customer_") && o.activeSelf).name);
        Assert.Equal(skin.color, Play.Find(customer).transform.Find("body").GetComponent<SkinnedMeshRenderer>().sharedMaterial.color);

        Play.Do("spawnObjs");
        GameObject[] sprinkles = Engine.Objects.Where(o => o.name == "sprinkle(Clone)").ToArray();
        Assert.Equal(5, sprinkles.Length);
        Assert.All(sprinkles, s => Assert.Equal(0, s.transform.position.y, 3));

        // The shine sweep wraps from above 49.9 to below −49.9; counting wraps over 600 frames
        // shows it loops at least twice.
        Transform sweep = Play.Find("shineT").transform;
        int sweeps = 0;
        for (int i = 0; i < 600; i++)
        {
            float x = sweep.localPosition.x;
            Engine.Frame();
            if (x > 49.9f && sweep.localPosition.x < -49.9f) sweeps++;
        }
        Assert.True(sweeps >= 2);

        // The decoration ad starts an active decorateFx_ effect and recolours a topping_0 so red
        // plus green is under 2.5; two seconds later the effect is off.
        Play.Do("showRewardedAd decoration", "wait 0.1");
        GameObject fx = Engine.Objects.First(o => o.name.StartsWith("decorateFx_") && o.activeSelf);
        Assert.Contains(Engine.Objects, o => o.name == "topping_0" && o.GetComponent<MeshRenderer>().material.color.g + o.GetComponent<MeshRenderer>().material.color.r < 2.5f);
        Play.Do("wait 2");
        Assert.False(fx.activeSelf);
    }
}
