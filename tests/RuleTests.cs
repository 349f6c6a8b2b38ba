// The rules, branches and error paths that the game rests on.
using System.Collections.Generic;
using System.Linq;
using Obdatec;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
    [Fact]
    public void Match_IsCappedPerFlavourAndIgnoresZeroTargets()
    {
        Play.Fresh();
        ES2.Save(3, "level");
        gameManager gm = Play.Load();
        // On level 3 tap 0 pours 3.5 s, passing its target, then tap 1 briefly; 50% pays +100,
        // half of 200, so tap 0's excess adds nothing past its target.
        Play.Do("startPouring 0", "wait 3.5", "startPouring 1", "stopPouring 0", "wait 0.5", "stopPouring 1");
        Assert.True(gm.curTargets[0] > gm.Targets[0] && gm.curTargets[1] > 0);
        Play.Do("showMatchPanel", "wait 2");
        Assert.Equal("相似度 50%", Play.Text("matchLabel"));
        Assert.Equal("+100", Play.Text("collectLabel"));
    }

    [Fact]
    public void StopPouring_KeepsTheOtherTapOfTwoAndEndsWithTheLastOne()
    {
        CreamDispenser d = Play.Start().dispenerScript;
        // Stopping unopened tap 1 leaves {0, 2}. Stopping tap 0 makes tap 2 fill both slots, still
        // pouring with three strands; stopping it empties the list and ends the pour and the
        // machine's run.
        Play.Do("startPouring 0", "startPouring 2", "stopPouring 1");
        Assert.Equal(new List<int> { 0, 2 }, d.activeFlavorID);
        Play.Do("stopPouring 0");
        Assert.Equal(new List<int> { 2, 2 }, d.activeFlavorID);
        Assert.True(d.IsPouring);
        Assert.Equal(2, d.strands.Count - 1);
        Play.Do("stopPouring 2");
        Assert.Empty(d.activeFlavorID);
        Assert.False(d.IsPouring);
        Assert.False(d.creamMachineScript._isExecuting);
    }

    [Fact]
    public void ProceduralFlavours_AreTheSameForTheSameLevelAndRestoreTheRandomState()
    {
        Play.Fresh();
        ES2.Save(7, "level");
        // Two loads of level 7 give the same flavours, yet the draws after each load differ, so
        // loading puts the Random state back rather than leaving it seeded; level 8 gives another
        // set.
        int[] first = Play.Load().proceduralFlavors.ToArray();
        var draws = new[] { Random.Range(0, 1000), Random.Range(0, 1000), Random.Range(0, 1000) };
        Assert.Equal(first, Play.Load().proceduralFlavors);
        Assert.NotEqual(new[] { Random.Range(0, 1000), Random.Range(0, 1000), Random.Range(0, 1000) }, draws);
        ES2.Save(8, "level");
        Assert.NotEqual(first, Play.Load().proceduralFlavors);
    }

    [Fact]
    public void ConeShop_TierFollowsThePageAndTheAlertTheCheapestLockedCone()
    {
        Play.Fresh();
        // The shop opens on equipped cone 20's page, priced 200. With page one owned the cheapest
        // locked cone costs 150, so 149 gems keep the alert off and 150 light it; with all 36
        // owned it stays off and the cost button hides.
        ES2.Save("done", "firstTime");
        ES2.Save(Enumerable.Range(0, 9).ToList(), "unlockedCones");
        ES2.Save(20, "equippedCone");
        ES2.Save(149.0, "gem");
        Play.Load();
        Assert.False(Play.Find("coneShopAlert").activeSelf);
        Play.Do("show shopPanel");
        Assert.Equal("史诗", Play.Text("tierLabel"));
        Assert.Equal("200", Play.Text("shopCostLabel"));
        Assert.False(Play.Get<Button>("costBtn").interactable);
        ES2.Save(150.0, "gem");
        Play.Load();
        Assert.True(Play.Find("coneShopAlert").activeSelf);
        ES2.Save(Enumerable.Range(0, 36).ToList(), "unlockedCones");
        ES2.Save(1000.0, "gem");
        Play.Load();
        Assert.False(Play.Find("coneShopAlert").activeSelf);
        Play.Do("show shopPanel");
        Assert.False(Play.Find("costBtn").activeSelf);
    }

    [Fact]
    public void UpgradeCost_GrowsByATwentiethAndTheButtonGoesWhenAllAreBought()
    {
        Play.Fresh();
        ES2.Save(2, "bg");
        ES2.Save(300.0, "money");
        Play.Load();
        // bg 2 gives 200 × 1.2 × 1.2 = 288; 300 buys the last element, leaving 12, and the button
        // is hidden.
        Assert.Equal("288", Play.Find("shopUpgradeBtn").transform.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(Play.Find("bg_1").activeSelf && !Play.Find("bg_2").activeSelf);
        Play.Do("click shopUpgradeBtn");
        Assert.False(Play.Find("shopUpgradeBtn").activeSelf);
        Assert.Equal(12, ES2.Load<double>("money"), 3);
    }

    [Fact]
    public void MysteryBox_StepsTwentyPercentAndOffersNoThanksWhenTheDoubleAdIsNotReady()
    {
        Play.Fresh(RuntimePlatform.Android);
        // A saved count of 1 becomes 2, 40%. At the fifth level, with no isAdReady answer, double
        // stays hidden and no-thanks leads to the match panel.
        ES2.Save(1, "mysterBoxCount");
        Play.Load();
        Play.PourLevel();
        Assert.Equal("40%", Play.Text("mysteryBoxProgressLabel"));
        Assert.True(Play.Shown("mysteryNextBtn") && !Play.Shown("mysteryOpenBtn"));

        Play.Fresh(RuntimePlatform.Android);
        ES2.Save(4, "mysterBoxCount");
        Play.Load();
        Play.PourLevel();
        Play.Do("click mysteryOpenBtn");
        Assert.False(Play.Shown("mysteryDoubleBtn"));
        Assert.True(Play.Shown("nothanksbtn"));
        Play.Do("click nothanksbtn");
        Assert.True(Play.Shown("matchPanel"));
    }

    [Fact]
    public void OldCohort_HidesGemsAndGoesStraightToTheMatchPanel()
    {
        Play.Fresh();
        // cohort_0 replaces the cohort_1 from Fresh: gems and shop hide and the level ends on the
        // match panel with no mystery count saved.
        ES2.Save("cohort_0", "cohort");
        Play.Load();
        Assert.False(Play.Shown("gemLabel"));
        Assert.False(Play.Shown("shopBtn"));
        Play.PourLevel();
        Assert.True(Play.Shown("matchPanel"));
        Assert.False(ES2.Exists("mysterBoxCount"));
    }

    [Fact]
    public void Sessions_AreCountedUntilARatingIsGiven()
    {
        Play.Start();
        // Each load counts a session until a rating answer; after openStoreForRating False the
        // count stays at 2 and no link opens.
        Assert.Equal(1, ES2.Load<int>("sessionCount"));
        Play.Load();
        Assert.Equal(2, ES2.Load<int>("sessionCount"));
        Play.Do("openStoreForRating False");
        Play.Load();
        Assert.Equal(2, ES2.Load<int>("sessionCount"));
        Assert.Empty(Application.openedUrls);
        Play.Do("show galleryPanel");
        Assert.True(Play.Shown("galleryEmptyLabel"));
    }

    [Fact]
    public void FormatNumber_ShortensFromAThousandWithOneDecimal()
    {
        // Below 1000 the value is truncated (160.7 → 160, 999.9 → 999); from 1000 it keeps one
        // decimal with K, M, B or T and drops a trailing .0 (2000000 → 2M, 12345678901 → 12.3B).
        Assert.Equal(new[] { "0", "160", "999", "1.5K", "2M", "12.3B", "4T" },
            new[] { 0, 160.7, 999.9, 1500, 2000000, 12345678901, 4e12 }.Select(calcUtils.FormatNumber));
    }
}
