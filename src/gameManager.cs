/*
 * Runs one ice-cream level from scene load to reload. loadData reads saved progress, cohort flags
 * and currency through ES2, picks the level (or a seeded procedural variant past the configured
 * count), spawns the cone and target ice cream and renders the target sprite. While the dispenser
 * pours, Update sums the per-flavour counters that addXp raises and lights progress stars.
 * levelCompleted leads to the mystery box or straight to showMatchPanel, and goToNxtLvl or
 * decorateIceCream then run levelFinishAnimation, which pays money, saves the next level and
 * reloads the scene. Gallery entries are written as numbered ES2 slots by TakeScreenShot and read
 * back by populateGallery and showGalleryItem.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using CandyCoded.HapticFeedback;
using System;
using Obdatec;
using Wb.Extend;



/// <summary>
/// Scene controller whose public fields are mostly inspector references; its state is rebuilt from
/// ES2 on every scene load, and the restart, home and level-finish paths all reload the active
/// scene rather than resetting fields.
/// </summary>
public class gameManager : MonoBehaviour
{
    /// <summary>
    /// Forwards to XyxManager.Instance and returns its answer unchanged.
    /// </summary>
    private bool IsHaveIconPushItem()
    {
       return XyxManager.Instance.IsHaveIconPushItem();
    } 

    /// <summary>
    /// Requests the "banner" ad with no callback; Start schedules it with Invoke five seconds in,
    /// so it runs once per scene load.
    /// </summary>
    private void OpenBanner()
    {
               ADManager.Instance.OpenAd("banner", null);
    }

    /// <summary>
    /// Set by startGame on the first pour and cleared by levelCompleted; playPourHaptic only
    /// vibrates while it is true.
    /// </summary>
    public bool gameStarted;
    public CreamDispenser dispenerScript;
    public levelConfig _levelConfig;
    public iceCreamConfig _iceCreamConfig;
    /// <summary>
    /// One-based level number shown to the player and saved as "level"; levelId is the index into
    /// the level config, which is not level - 1 on procedural levels.
    /// </summary>
    public int level;
    public TextMeshProUGUI levelLabel;
    public Image levelProgressBar;
    /// <summary>
    /// Sum of curTargets, recomputed each pouring frame. maxXp is added to in loadData, so it
    /// relies on starting at zero on each scene load.
    /// </summary>
    public int curXp;
    public int maxXp;
    /// <summary>
    /// Per-flavour unit targets from the level config; curTargets has the same length and counts
    /// poured units per flavour through addXp.
    /// </summary>
    public int[] Targets;
    public int[] curTargets;
    public Image targetImg;
    public GameObject menuPanel;
    public GameObject gamePanel;
    public GameObject matchPanel;
    public GameObject decorationPanel;
    public GameObject framePanel;
    public GameObject galleryPanel;
    public GameObject galleryDecorationPanel;
    public GameObject ratingPanel;
    public GameObject gdprPanel;
    public Transform[] stars;
    public Transform[] matchStars;
    public Image matchProgressBar;
    public TextMeshProUGUI matchLabel;
    public Image matchTargetImg;
    public Transform[] cones;
    public GameObject levelCompletedFx;
    public GameObject[] tutorial;
    public int levelId;
    /// <summary>
    /// When positive, replaces the saved level in loadData.
    /// </summary>
    public int testLvl;
    public Button hapticBtn;
    public GameObject[] decorateFx;
    public Camera galleryCam;
    public Transform[] iceCreams;
    public Transform[] decorations;
    public Transform galleryItemPrefab;
    public Transform galleryItemContainer;
    public Camera targetCam;
    public Transform[] conePrefabs;
    /// <summary>
    /// Set in loadData when the level number exceeds the configured level count; a configured level
    /// is then reused as a template with flavours taken from proceduralFlavors.
    /// </summary>
    public bool proceduralLvl;
    /// <summary>
    /// Filled by a partial shuffle in loadData; TakeScreenShot saves entries 0 to 2, so it needs at
    /// least three.
    /// </summary>
    public int[] proceduralFlavors;
    public Transform customers;
    public Transform[] moneyFxs;
    /// <summary>
    /// Set to true by decorateIceCream; levelFinishAnimation then plays "pickupwow" and pays 6
    /// times the match percentage instead of 2.
    /// </summary>
    public bool tripleMoney;
    public double money;
    public double gem;
    public TextMeshProUGUI moneyLabel;
    public TextMeshProUGUI[] gemLabel;
    public Transform[] bgElements;
    public Transform shopUpgradeBtn;
    public TextMeshProUGUI collectLabel;
    public TextMeshProUGUI tripleCollectLabel;
    public int equippedCone;
    public GameObject mysteryBoxPanel;
    public Image mysteryBoxFillBar;
    public TextMeshProUGUI mysteryBoxProgressLabel;
    public GameObject mysteryBoxT;
    public GameObject mysteryBoxNextBtn;
    public GameObject mysteryBoxOpenBtn;
    public GameObject mysteryBoxDoubleBtn;
    public GameObject coneShopAlert;
    public shopManager shopManagerScript;
    /// <summary>
    /// True between startPouring and stopPouring; polled by playPourHaptic every 0.1 s.
    /// </summary>
    private bool doPourHaptic;
    /// <summary>
    /// Average completion of the flavour targets, 0 to 100, with each flavour capped at its own
    /// target; also drives the match panel, its stars and the payout.
    /// </summary>
    private float percentage;
    /// <summary>
    /// Decoration spawned by decorateIceCream; pickup reparents it onto the cone when set.
    /// </summary>
    private Transform spawnedDecoration;
    /// <summary>
    /// Chooses between the Chinese and English label strings; Start sets it to true.
    /// </summary>
    private bool isChinese;
    /// <summary>
    /// True for the "cohort_0" group: gem labels and the cone shop button are hidden, the cone is
    /// random from level 3, and levelCompleted goes straight to the match panel.
    /// </summary>
    private bool isOldConfig;
    /// <summary>
    /// Last value shown by the mystery box progress tween; playMysteryBoxAnimation only offers the
    /// double-reward ad when it reached 100.
    /// </summary>
    private int ProgressInt;
    void Start()
    {
        // OpenBanner takes no arguments, so it can be invoked by name after 5 seconds.
        Invoke(nameof(OpenBanner), 5f);
        Application.targetFrameRate = 60;
        // Tall screens get 10 more degrees of field of view; e.g. 2340 by 1080 gives a ratio of
        // about 2.17, above 1.9.
        if ((float)Screen.height / Screen.width > 1.9f)
            Camera.main.fieldOfView += 10f;
        isChinese = true;
        // loadData sets Targets, curTargets and the cream machine's stackRadii before the
        // dispenser's init is called.
        loadData();
        dispenerScript.init();
        vallavia.instance.gameManagerScript = this;
        // Polls from 0.1 s every 0.1 s; playPourHaptic itself decides whether to vibrate.
        InvokeRepeating("playPourHaptic", 0.1f, 0.1f);
    }

    void Update()
    {
        // In Unity the Android back button also reports Escape. When PayManager supports exit its
        // exit dialog opens; otherwise one ExitPanel prefab is loaded from Resources, and
        // isExistExitPanel stops repeated presses from stacking panels. The exit_game ad is
        // requested in both cases.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("exitGame"); //是否可以退出
            if (PayManager.Instance.IsSupportExit())
            {
                    ExitPanelUI.isGameExit = true;
                    PayManager.Instance.OpenExitGame();
                    if(!ExitPanelUI.isExistExit){ 
                        ExitPanelUI.isExistExit = true;
                    }
            }
            else
            {
                 if(!ExitPanelUI.isExistExitPanel)
                 {
                    ExitPanelUI.isExistExitPanel = true;
                    Instantiate(Resources.Load<GameObject>("ExitPanel"));
                 }
            }
            ADManager.Instance.OpenAd("exit_game", null);
        }
        // Any click after the exit dialog was opened clears both flags, so a later back press can
        // open it again.
        if(ExitPanelUI.isGameExit && Input.GetMouseButtonDown(0))
        {
            ExitPanelUI.isExistExit = false;
            ExitPanelUI.isGameExit = false;
        }
      
        // Progress is recomputed only while pouring; the first pour also starts the game and fades
        // the tutorial.
        if (dispenerScript.IsPouring)
        {
            if (!gameStarted)
                startGame();

            int _xp = 0;
            foreach (int i in curTargets)
                _xp += i;
            curXp = _xp;
            // Fill is poured units over total target units, e.g. 30 of 120 gives 0.25.
            levelProgressBar.fillAmount = (float)curXp / maxXp;
            float p = 0;
            float _num = 0;
            // Each flavour with a positive target adds its fill ratio capped at 1; zero-target
            // flavours are skipped and not counted in _num. E.g. targets {40, 0, 20} with poured
            // {50, 5, 10} give p = 1 + 0.5 = 1.5, _num = 2, percentage = 75.
            for (int i = 0; i < Targets.Length; i++)
            {
                if (Targets[i] > 0)
                {
                    _num++;
                    p += ((curTargets[i] > Targets[i] ? Targets[i] : curTargets[i]) / (float)Targets[i]);
                }
            }
            percentage = (p / _num) * 100;
            // Thresholds are 25, 50 and 75 percent; being an else-if chain, at most one branch
            // runs per frame.
            if (percentage >= 25 && !stars[0].GetChild(0).gameObject.activeSelf)
            {
                iOSHapticController.instance.TriggerImpactHeavy();
                stars[0].GetChild(1).gameObject.SetActive(true);
            }
            else if (percentage >= 50 && !stars[1].GetChild(0).gameObject.activeSelf)
            {
                iOSHapticController.instance.TriggerImpactHeavy();
                stars[1].GetChild(1).gameObject.SetActive(true);
            }
            else if (percentage >= 75 && !stars[2].GetChild(0).gameObject.activeSelf)
            {
                iOSHapticController.instance.TriggerImpactHeavy();
                stars[2].GetChild(1).gameObject.SetActive(true);
            }
        }
    }

    void loadData()
    {
        // First launch only: marks it, turns haptics on and saves cone 0 as the one unlocked cone.
        if (!ES2.Exists("firstTime"))
        {
            vallavia.instance.firstSession = true;
            ES2.Save("done", "firstTime");
            ES2.Save("on", "haptic");
            List<int> conesList = new List<int>();
            conesList.Add(0);
            ES2.Save(conesList, "unlockedCones");
        }
        // Cohorts are rolled once and kept. Random.Range(1, 11) returns 1 to 10, so cohort_0 has a
        // 1 in 10 chance and cohort_2 a 2 in 10 chance.
        if (!ES2.Exists("cohort"))
        {
            if (UnityEngine.Random.Range(1, 11) == 1)
                ES2.Save("cohort_0", "cohort");
            else
                ES2.Save("cohort_1", "cohort");
        }
        if (!ES2.Exists("cohort2"))
        {
            if (UnityEngine.Random.Range(1, 11) <= 2)
                ES2.Save("cohort_2", "cohort2");
            else
                ES2.Save("cohort_3", "cohort2");
        }

        // Only the first cohort key changes behaviour in this class; cohort2 is saved but not read
        // here.
        if (ES2.Load<string>("cohort") == "cohort_0")
        {
            isOldConfig = true;
            foreach (TextMeshProUGUI tmp in gemLabel)
                tmp.gameObject.SetActive(false);
            coneShopAlert.transform.parent.gameObject.SetActive(false);
        }
        // The haptic setting is stored by the key's presence: present means on. Child 0 of the
        // button is shown when on and child 1 when off, matching toggleHaptic.
        if (!ES2.Exists("haptic"))
        {
            hapticBtn.transform.GetChild(1).gameObject.SetActive(true);
            iOSHapticController.instance.toggle = false;
        }
        else
        {
            hapticBtn.transform.GetChild(0).gameObject.SetActive(true);
            iOSHapticController.instance.toggle = true;
        }
        if (!ES2.Exists("ratingGiven"))
        {
            // Sessions are counted only until a rating is given. On the fifth session the rating
            // panel is shown and the key is removed, so the next session counts from 1 again.
            int sessionCount = ES2.Exists("sessionCount") ? ES2.Load<int>("sessionCount") : 0;
            sessionCount += 1;
            if (sessionCount >= 5)
            {
                ES2.Delete("sessionCount");
                ratingPanel.SetActive(true);
            }
            else
                ES2.Save(sessionCount, "sessionCount");
        }

        // testLvl wins when positive; with nothing saved the level is 1.
        level = (testLvl > 0) ? testLvl : (ES2.Exists("level") ? ES2.Load<int>("level") : 1);
        UmengAnalytics.instance.LevelEnter(level);
        levelLabel.text = (isChinese ? "关卡" : "LEVEL ") + level;
        money = ES2.Exists("money") ? ES2.Load<double>("money") : 0;
        moneyLabel.text = calcUtils.FormatNumber(money);
        gem = ES2.Exists("gem") ? ES2.Load<double>("gem") : 0;
        foreach (TextMeshProUGUI tmp in gemLabel)
            tmp.text = calcUtils.FormatNumber(gem);
        coneShopAlert.SetActive(canBuyAnyCone());
        // Tutorials are shown only on levels 1 and 11; startGame fades whichever is active.
        if (level == 1)
            tutorial[0].SetActive(true);
        else if (level == 11)
            tutorial[1].SetActive(true);

        levelId = level - 1;

        // Random is seeded with the level number so the template, flavours and old-config cone are
        // the same each time that level loads; the earlier state is restored below so later random
        // calls are not seeded.
        UnityEngine.Random.State rndState = UnityEngine.Random.state;
        UnityEngine.Random.InitState(level);

        // Past the last configured level a seeded configured level is reused; e.g. with 50
        // configured levels, level 51 picks a levelId from 0 to 49.
        if (level > _levelConfig.levelData.Count)
        {
            proceduralLvl = true;
            levelId = UnityEngine.Random.Range(0, _levelConfig.levelData.Count);
        }

        if (proceduralLvl)
        {
            // Partial Fisher-Yates shuffle: position i takes a random flavour from the unused
            // remainder, giving proceduralFlavors.Length distinct flavours, so the flavour config
            // must hold at least that many.
            List<int> _sourceFlavors = new List<int>();
            for (int i = 0; i < dispenerScript._flavorConfig.flavorData.Count; i++)
            {
                _sourceFlavors.Add(i);
            }
            for (int i = 0; i < proceduralFlavors.Length; ++i)
            {
                int randomIndex = UnityEngine.Random.Range(i, _sourceFlavors.Count);
                proceduralFlavors[i] = _sourceFlavors[randomIndex];
                _sourceFlavors[randomIndex] = _sourceFlavors[i];
                _sourceFlavors[i] = proceduralFlavors[i];
            }
        }
        int _coneId = 0;
        // The new config uses the saved equipped cone; the old config uses cone 0 on levels 1 and
        // 2 and a seeded random cone after.
        if (!isOldConfig)
        {
            equippedCone = ES2.Exists("equippedCone") ? ES2.Load<int>("equippedCone") : 0;
            _coneId = equippedCone;
        }
        else if (level > 2)
            _coneId = UnityEngine.Random.Range(0, cones.Length);
        UnityEngine.Random.state = rndState;

        // Arrays are reference types, so Targets is the config's own array rather than a copy.
        Targets = _levelConfig.levelData[levelId].flavorTargets;
        cones[_coneId].gameObject.SetActive(true);
        // The target cone and ice cream are placed 200 units along negative x from the playable
        // cone; the ice cream instance is kept for recolouring below.
        Instantiate(conePrefabs[_coneId], cones[_coneId].position - new Vector3(200, 0, 0), cones[_coneId].rotation);
        Transform _iceCreamIns = Instantiate(iceCreams[levelId], new Vector3(-200, 0, 0), Quaternion.identity);
        // A zero-duration DOFade sets full opacity at once.
        matchTargetImg.DOFade(1, 0);
        targetImg.DOFade(1, 0);
        foreach (int i in _levelConfig.levelData[levelId].flavorTargets)
            maxXp += i;
        // Fresh zeroed counters, one per flavour target.
        curTargets = new int[_levelConfig.levelData[levelId].flavorTargets.Length];
        dispenerScript.creamMachineScript.stackRadii = _iceCreamConfig.iceCreamData[_levelConfig.levelData[levelId].iceCreamType].stackRadii;

        // Changes are collected first and applied afterwards, so every comparison sees the
        // template's original colours; applying at once could let a recoloured renderer match a
        // later flavour and change again. Colours are compared as RGBA hex strings, i.e. at 8-bit
        // precision. Materials with _Color1 have both _Color1 and _Color2 checked, others the main
        // colour, and the template's flavors array needs as many entries as proceduralFlavors.
        if (proceduralLvl)
        {
            int[] _flavorIds = _levelConfig.levelData[levelId].flavors;
            MeshRenderer[] _flavorMeshRenderers = _iceCreamIns.GetComponentsInChildren<MeshRenderer>();
            List<MeshRenderer> _renderersToChange = new List<MeshRenderer>();
            List<string> _propName = new List<string>();
            List<Color> _colorToChange = new List<Color>();

            foreach (MeshRenderer renderer in _flavorMeshRenderers)
            {
                for (int i = 0; i < proceduralFlavors.Length; ++i)
                {
                    if (!renderer.material.HasProperty("_Color1"))
                    {
                        if (ColorUtility.ToHtmlStringRGBA(renderer.material.color) == ColorUtility.ToHtmlStringRGBA(dispenerScript._flavorConfig.flavorData[_flavorIds[i]].creamColor))
                        {
                            _renderersToChange.Add(renderer);
                            _propName.Add("_Color");
                            _colorToChange.Add(dispenerScript._flavorConfig.flavorData[proceduralFlavors[i]].creamColor);
                        }
                    }
                    else
                    {
                        if (ColorUtility.ToHtmlStringRGBA(renderer.material.GetColor("_Color1")) == ColorUtility.ToHtmlStringRGBA(dispenerScript._flavorConfig.flavorData[_flavorIds[i]].creamColor))
                        {
                            _renderersToChange.Add(renderer);
                            _propName.Add("_Color1");
                            _colorToChange.Add(dispenerScript._flavorConfig.flavorData[proceduralFlavors[i]].creamColor);
                        }
                        if (ColorUtility.ToHtmlStringRGBA(renderer.material.GetColor("_Color2")) == ColorUtility.ToHtmlStringRGBA(dispenerScript._flavorConfig.flavorData[_flavorIds[i]].creamColor))
                        {
                            _renderersToChange.Add(renderer);
                            _propName.Add("_Color2");
                            _colorToChange.Add(dispenerScript._flavorConfig.flavorData[proceduralFlavors[i]].creamColor);
                        }
                    }
                }
            }
            for (int i = 0; i < _renderersToChange.Count; i++)
            {
                _renderersToChange[i].material.SetColor(_propName[i], _colorToChange[i]);
            }
        }
        // Rendered after recolouring so the target shows the procedural colours; each call creates
        // its own texture and sprite.
        matchTargetImg.sprite = getTargetSprite();
        targetImg.sprite = getTargetSprite();
        populateGallery();
        // "bg" counts shop upgrades bought, and the first bgId background elements are shown. When
        // bgId is at or past the last index it is set to bgElements.Length and the upgrade button
        // is not enabled; otherwise the button shows the next cost and is interactable only if
        // money covers it.
        if (ES2.Exists("bg"))
        {
            int bgId = ES2.Load<int>("bg");
            if (bgId > bgElements.Length - 1)
                bgId = bgElements.Length;
            else
            {
                shopUpgradeBtn.gameObject.SetActive(true); //enable it
                shopUpgradeBtn.GetChild(2).GetComponent<TextMeshProUGUI>().text = calcUtils.FormatNumber(getShopUpgradeCost());
                shopUpgradeBtn.GetComponent<Button>().interactable = (money >= getShopUpgradeCost());
            }
            for (int i = 0; i < bgId; i++)
                bgElements[i].gameObject.SetActive(true);
        }
        else
        {
            shopUpgradeBtn.gameObject.SetActive(true); //enable it
            shopUpgradeBtn.GetChild(2).GetComponent<TextMeshProUGUI>().text = calcUtils.FormatNumber(getShopUpgradeCost());
            shopUpgradeBtn.GetComponent<Button>().interactable = (money >= getShopUpgradeCost());
        }
    }
    void playPourHaptic()
    {
        if (doPourHaptic && gameStarted)
            iOSHapticController.instance.TriggerImpactLight();
    }
    /// <summary>
    /// i is the tap index passed through to the dispenser; sound and the haptic flag start with the
    /// pour.
    /// </summary>
    public void startPouring(int i)
    {
        SoundManager._soundManager.play("MakeIceCream");
        doPourHaptic = true;
        dispenerScript.StartPouring(i);
    }
    public void stopPouring(int i)
    {
        SoundManager._soundManager.stop("MakeIceCream");
        doPourHaptic = false;
        dispenerScript.StopPouring(i);
    }
    /// <summary>
    /// flavorID indexes curTargets, so it must be below the level's number of flavour targets.
    /// </summary>
    public void addXp(int flavorID)
    {
        curTargets[flavorID]++;
    }

    /// <summary>
    /// Shows the given button only when the named ad is ready and returns that readiness, so ad
    /// buttons with no ad behind them stay hidden.
    /// </summary>
    private bool IsAdReady(string Adname,GameObject go) //广告参数，广告显示
    {
        bool isReady =  ADManager.Instance.IsAdReady(Adname);
        if(isReady == false)
        {
            go.SetActive(false);
            return isReady;
        }
        else
        {
             go.SetActive(true);
             return isReady;
        }
    }
    /// <summary>
    /// Coroutine. Clearing gameStarted stops pour haptics; after one second the new config shows
    /// mystery box progress and the old config the match panel.
    /// </summary>
    public IEnumerator levelCompleted()
    {
        iOSHapticController.instance.TriggerNotificationSuccess();
        gameStarted = false;
        levelProgressBar.DOFillAmount(1, 0.25f).SetEase(Ease.Linear);
        levelCompletedFx.SetActive(true);
        yield return new WaitForSeconds(1);
    
        if (!isOldConfig)
        {
            mysteryBoxPanel.SetActive(true);
            dispenerScript.creamTap.gameObject.SetActive(false);
            // Each completed level adds 20 percent: with a count of 3 the bar animates from 40 to
            // 60 percent. At 5 the label reaches 100, the open button replaces the next button,
            // and once the tween completes the count is saved back as 0.
            int mysterBoxCount = ES2.Exists("mysterBoxCount") ? ES2.Load<int>("mysterBoxCount") : 0;
            ES2.Save(++mysterBoxCount, "mysterBoxCount");
            mysteryBoxFillBar.fillAmount = ((mysterBoxCount - 1) * 20f) / 100f; 
            mysteryBoxFillBar.DOFillAmount((mysterBoxCount * 20f) / 100f, 0.5f);
            int counter = (mysterBoxCount - 1) * 20;
            // The tween drives an int, so the label steps through whole percents; ProgressInt
            // keeps the last shown value.
            DOTween.To(() => counter, x => counter = x, mysterBoxCount * 20, 0.5f).OnUpdate(() =>
            {
                mysteryBoxProgressLabel.text = counter + "%";
                ProgressInt = counter;
                if (counter == 100)
                {
                    mysteryBoxOpenBtn.SetActive(true);
                    mysteryBoxNextBtn.SetActive(false);
                }
                else
                {
                    mysteryBoxOpenBtn.SetActive(false);
                    mysteryBoxNextBtn.SetActive(true);
                }
            }).OnComplete(() =>
            {
                if (mysterBoxCount >= 5)
                {
                    mysteryBoxFillBar.transform.parent.gameObject.SetActive(false);
                    mysteryBoxT.SetActive(true);
                    mysteryBoxProgressLabel.text = "";
                    ES2.Save(0, "mysterBoxCount");
                }
            });
        }
           
        else
            showMatchPanel();
    }
    /// <summary>
    /// Bar and label tweens last 0.02 s per percent, so 75 percent animates in 1.5 s. The collect
    /// labels preview 2 and 6 times the percentage, the same factors levelFinishAnimation pays.
    /// </summary>
    public void showMatchPanel()
    {
        mysteryBoxPanel.SetActive(false);
        gamePanel.SetActive(false);
        matchPanel.SetActive(true);
        // The triple-collect button is shown only when the gold_mfzs ad is ready.
        IsAdReady("gold_mfzs", matchPanel.transform.Find("btnContainer/tripleBtn").gameObject);
        dispenerScript.creamTap.gameObject.SetActive(false);
        float percentageTxt = 0;
        Sequence s = DOTween.Sequence();
        s.Append(matchProgressBar.DOFillAmount(percentage / 100, 0.02f * percentage).SetEase(Ease.OutQuad));
        s.Join(DOTween.To(() => percentageTxt, x => percentageTxt = x, percentage, 0.02f * percentage).SetEase(Ease.OutQuad).OnUpdate(() =>
        {
            matchLabel.text = (isChinese ? "相似度 " : "Match ") + percentageTxt.ToString("F0") + "%";
        }));
        // Delays the start of the whole sequence by 0.2 s.
        s.SetDelay(0.2f);

        float singleCollectAmount = 0;
        DOTween.To(() => singleCollectAmount, x => singleCollectAmount = x, percentage * 2f, 0.5f).SetEase(Ease.OutQuad).OnUpdate(() =>
        {
            collectLabel.text = "+" + calcUtils.FormatNumber(singleCollectAmount);
        }).SetDelay(0.2f);

        float tripleCollectAmount = 0;
        DOTween.To(() => tripleCollectAmount, x => tripleCollectAmount = x, percentage * 6f, 0.5f).SetEase(Ease.OutQuad).OnUpdate(() =>
        {
            tripleCollectLabel.text = "+" + calcUtils.FormatNumber(tripleCollectAmount);
        }).SetDelay(0.2f);

        StartCoroutine(giveMatchStars(percentage));
    }
    /// <summary>
    /// Star i needs 25 * (i + 1) percent; each earned star waits 0.65 s and unearned ones add no
    /// delay, so 60 percent lights stars 0 and 1 at 0.65 s and 1.3 s.
    /// </summary>
    IEnumerator giveMatchStars(float percentage)
    {
        for (int i = 0; i < matchStars.Length; i++)
        {
            if (percentage >= 25 + (i * 25))
            {
                yield return new WaitForSeconds(0.65f);
                iOSHapticController.instance.TriggerImpactHeavy();
                matchStars[i].GetChild(1).gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Requests ads, then reloads without saving a level, so the same level loads again.
    /// </summary>
    public void restartGame()
    {
        ADManager.Instance.OpenAd("restart_game",null);
        vallavia.instance.showInterstitial();
        iOSHapticController.instance.TriggerImpactMedium();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void goHome()
    {
        iOSHapticController.instance.TriggerImpactMedium();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void goToNxtLvl()
    {  
        ADManager.Instance.OpenAd("level_win",null);
        vallavia.instance.showInterstitial();
        StartCoroutine(levelFinishAnimation());
    }
    /// <summary>
    /// The first active child of customers is animated; if none is active, index 0 is used.
    /// </summary>
    IEnumerator levelFinishAnimation()
    {
        matchPanel.SetActive(false);
        gamePanel.SetActive(true);
        targetImg.transform.parent.gameObject.SetActive(false);
        dispenerScript.tapBtns[0].parent.parent.gameObject.SetActive(false);
        int _customerId = 0;

        for (int i = 0; i < customers.childCount; i++)
        {
            if (customers.GetChild(i).gameObject.activeSelf)
            {
                _customerId = i;
                break;
            }
        }
        customers.GetChild(_customerId).GetComponent<Animator>().SetBool(tripleMoney ? "pickupwow" : "pickup", true);
        // Total wait before payout is 3.25 s after decorating and 2.7 s otherwise.
        yield return new WaitForSeconds(tripleMoney ? 2.25f : 1.7f);
        yield return new WaitForSeconds(1);

        moneyFxs[0].gameObject.SetActive(true);
        if (tripleMoney)
        {
            moneyFxs[1].gameObject.SetActive(true);
            // Payout comes from the match percentage: 75 percent pays 150, or 450 after
            // decorating.
            addMoney(6 * percentage);
        }
        else
            addMoney(2 * percentage);
        yield return new WaitForSeconds(2);
        iOSHapticController.instance.TriggerImpactMedium();
        UmengAnalytics.instance.LevelStatus("1");
        TjManager.Instance.FinishLevel("L_"+level , string.Empty);
        // Saving level + 1 and reloading is what advances the game; loadData reads the value back.
        ES2.Save(level + 1, "level");
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    /// <summary>
    /// Moves the active cone under the object tagged "hand" (the last active one if several are),
    /// then moves every dispenser child from index 2 onward onto it with CreamSkin disabled. The
    /// layers are listed first because reparenting removes children and shifts the indices being
    /// iterated.
    /// </summary>
    public void pickup()
    {
        Transform _hand = GameObject.FindWithTag("hand").transform;
        Transform _spawnedCone = null;
        for (int i = 0; i < cones.Length; i++)
        {
            if (cones[i].gameObject.activeSelf)
            {
                _spawnedCone = cones[i];
                _spawnedCone.parent = _hand;
            }
        }

        List<Transform> _creamLayers = new List<Transform>();
        for (int i = 2; i < dispenerScript.transform.childCount; i++)
            _creamLayers.Add(dispenerScript.transform.GetChild(i));

        foreach (Transform _layer in _creamLayers)
        {
            _layer.GetComponent<CreamSkin>().enabled = false;
            _layer.SetParent(_spawnedCone);
        }
        if (spawnedDecoration)
            spawnedDecoration.SetParent(_spawnedCone);
        // Slides the cone along x by its holdingOffset over 0.1 s.
        _spawnedCone.DOMoveX(_spawnedCone.position.x + _spawnedCone.GetComponent<cone>().holdingOffset, 0.1f);
    }
    void startGame()
    {
        gameStarted = true;
        menuPanel.SetActive(false);
        if (tutorial[0].activeSelf)
            tutorial[0].GetComponent<CanvasGroup>().DOFade(0, 0.5f);
        else if (tutorial[1].activeSelf)
            tutorial[1].GetComponent<CanvasGroup>().DOFade(0, 0.5f);
    }
    /// <summary>
    /// Flips the key-presence setting read in loadData and swaps the on and off icons.
    /// </summary>
    public void toggleHaptic()
    {
        if (ES2.Exists("haptic"))
        {
            ES2.Delete("haptic");
            hapticBtn.transform.GetChild(0).gameObject.SetActive(false);
            hapticBtn.transform.GetChild(1).gameObject.SetActive(true);
            iOSHapticController.instance.toggle = false;
        }
        else
        {
            ES2.Save("on", "haptic");
            hapticBtn.transform.GetChild(0).gameObject.SetActive(true);
            hapticBtn.transform.GetChild(1).gameObject.SetActive(false);
            iOSHapticController.instance.toggle = true;
        }
    }
    /// <summary>
    /// Picks a random decoration for the level's ice cream type and waits 0.24 s per child of its
    /// prefab plus 0.5 s, e.g. 1.46 s for four children. It then saves a gallery screenshot under
    /// the decoration's index in the decorations array, which showGalleryItem instantiates later;
    /// if the prefab is not in that array no screenshot is saved.
    /// </summary>
    public IEnumerator decorateIceCream()
    {
        tripleMoney = true;
        matchPanel.SetActive(false);
        gamePanel.SetActive(true);
        framePanel.SetActive(false);
        targetImg.transform.parent.gameObject.SetActive(false);
        dispenerScript.tapBtns[0].parent.parent.gameObject.SetActive(false);
        decorateFx[UnityEngine.Random.Range(0, decorateFx.Length)].gameObject.SetActive(true);
        int decorationID = UnityEngine.Random.Range(0, _iceCreamConfig.iceCreamData[_levelConfig.levelData[levelId].iceCreamType].decorations.Length);
        spawnedDecoration = Instantiate(_iceCreamConfig.iceCreamData[_levelConfig.levelData[levelId].iceCreamType].decorations[decorationID], Vector3.zero, Quaternion.identity);
        yield return new WaitForSeconds((0.24f * _iceCreamConfig.iceCreamData[_levelConfig.levelData[levelId].iceCreamType].decorations[decorationID].childCount) + 0.5f);
        for (int i = 0; i < decorations.Length; i++)
        {
            if (decorations[i] == _iceCreamConfig.iceCreamData[_levelConfig.levelData[levelId].iceCreamType].decorations[decorationID])
            {
                TakeScreenShot(i);
                break;
            }
        }
        StartCoroutine(levelFinishAnimation());
    }
    /// <summary>
    /// Only "decoration", "mysteryBox" and "gems" start a rewarded video; other values do nothing.
    /// For mysteryBox the next button is shown at once, not after the video.
    /// </summary>
    public void showRewardedAd(string param)
    {
        if (param == "decoration")
        { 
            vallavia.instance.showRewardedVideo(param);
            return;
        }
        else if (param == "mysteryBox")
        {
            vallavia.instance.showRewardedVideo(param);
            mysteryBoxNextBtn.SetActive(true);
            return;
        }
        if (param == "gems")
        {
            vallavia.instance.showRewardedVideo(param);
            return;
        }
    }
    /// <summary>
    /// Renders galleryCam into a temporary 1024 by 1024 render texture and copies it into a
    /// readable texture; ReadPixels reads from RenderTexture.active, so that is set before reading
    /// and cleared afterwards.
    /// </summary>
    void TakeScreenShot(int decorationID)
    {
        RenderTexture _renderTxr = new RenderTexture(1024, 1024, 1);
        galleryCam.targetTexture = _renderTxr;
        Texture2D _screenShotOut = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
        galleryCam.Render();
        RenderTexture.active = _renderTxr;
        _screenShotOut.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        _screenShotOut.Apply();
        galleryCam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(_renderTxr);
        // Uses the first free slot from 0 to 998; if all are taken nothing is saved. The ?tag=
        // keys keep all fields of a slot in the file galleryData_i, whose existence marks the slot
        // as used.
        for (int i = 0; i < 999; i++)
        {
            if (!ES2.Exists("galleryData_" + i))
            {
                // levelId is stored as creamID, so showGalleryItem can use it to index both
                // iceCreams and levelData.
                ES2.Save(levelId, "galleryData_" + i + "?tag=creamID");
                ES2.Save(decorationID, "galleryData_" + i + "?tag=decorationID");
                for (int c = 0; c < cones.Length; c++)
                {
                    if (cones[c].gameObject.activeSelf)
                        ES2.Save(c, "galleryData_" + i + "?tag=coneID");
                }
                ES2.SaveImage(_screenShotOut, "galleryImg_" + i + ".png");
                // The procedural flavours are saved so showGalleryItem can recolour the template
                // the same way.
                if (proceduralLvl)
                {
                    ES2.Save<bool>(true, "galleryData_" + i + "?tag=procedural");
                    ES2.Save(proceduralFlavors[0], "galleryData_" + i + "?tag=color1");
                    ES2.Save(proceduralFlavors[1], "galleryData_" + i + "?tag=color2");
                    ES2.Save(proceduralFlavors[2], "galleryData_" + i + "?tag=color3");
                }
                break;
            }
        }
    }
    /// <summary>
    /// Same render-and-read steps as TakeScreenShot, but from targetCam, wrapped in a sprite with
    /// its pivot at the bottom-left corner.
    /// </summary>
    Sprite getTargetSprite()
    {
        int _resolution = 1024;
        RenderTexture _renderTxr = new RenderTexture(_resolution, _resolution, 1);
        targetCam.targetTexture = _renderTxr;
        Texture2D _screenShotOut = new Texture2D(_resolution, _resolution, TextureFormat.RGBA32, false);
        targetCam.Render();
        RenderTexture.active = _renderTxr;
        _screenShotOut.ReadPixels(new Rect(0, 0, _resolution, _resolution), 0, 0);
        _screenShotOut.Apply();
        targetCam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(_renderTxr);
        return Sprite.Create(_screenShotOut, new Rect(0, 0, _resolution, _resolution), new Vector2(0f, 0f));
    }
    /// <summary>
    /// Coroutine that hides the other panels and rebuilds a saved gallery entry from its slot: ice
    /// cream, decoration and cone, then the procedural recolour if saved. The decoration panel
    /// appears one second later.
    /// </summary>
    public IEnumerator showGalleryItem(int id)
    {
        menuPanel.SetActive(false);
        matchPanel.SetActive(false);
        gamePanel.SetActive(false);
        framePanel.SetActive(false);
        galleryPanel.SetActive(false);
        galleryDecorationPanel.SetActive(true);
        foreach (Transform _cn in cones)
            _cn.gameObject.SetActive(false);
        dispenerScript.creamTap.gameObject.SetActive(false);
        decorateFx[UnityEngine.Random.Range(0, decorateFx.Length)].gameObject.SetActive(true);
        int _iceCreamID = ES2.Load<int>("galleryData_" + id + "?tag=creamID");
        int _decorationId = ES2.Load<int>("galleryData_" + id + "?tag=decorationID");
        int _coneId = ES2.Load<int>("galleryData_" + id + "?tag=coneID");
        Transform _iceCreamIns = Instantiate(iceCreams[_iceCreamID], Vector3.zero, Quaternion.identity);
        Instantiate(decorations[_decorationId], Vector3.zero, Quaternion.identity);
        cones[_coneId].gameObject.SetActive(true);

        if (ES2.Exists("galleryData_" + id + "?tag=procedural"))
        {
            // creamID was saved from levelId, so it also indexes levelData for the template's
            // original flavours.
            int[] _flavorIds = _levelConfig.levelData[_iceCreamID].flavors;
            int[] _proceduralFlavor = { ES2.Load<int>("galleryData_" + id + "?tag=color1"), ES2.Load<int>("galleryData_" + id + "?tag=color2"), ES2.Load<int>("galleryData_" + id + "?tag=color3") };
            MeshRenderer[] _flavorMeshRenderers = _iceCreamIns.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in _flavorMeshRenderers)
            {
                // Colours are matched as they were before recolouring, as in loadData, so a
                // renderer already recoloured to a new flavour is not recoloured again.
                Material _sourceMat = new Material(renderer.material);
                for (int i = 0; i < _proceduralFlavor.Length; ++i)
                {
                    if (!renderer.material.HasProperty("_Color1"))
                    {
                        if (ColorUtility.ToHtmlStringRGBA(_sourceMat.color) == ColorUtility.ToHtmlStringRGBA(dispenerScript._flavorConfig.flavorData[_flavorIds[i]].creamColor))
                        {
                            renderer.material.color = dispenerScript._flavorConfig.flavorData[_proceduralFlavor[i]].creamColor;
                            renderer.material.color = dispenerScript._flavorConfig.flavorData[_proceduralFlavor[i]].creamColor;
                        }
                    }
                    else
                    {
                        if (ColorUtility.ToHtmlStringRGBA(_sourceMat.GetColor("_Color1")) == ColorUtility.ToHtmlStringRGBA(dispenerScript._flavorConfig.flavorData[_flavorIds[i]].creamColor))
                            renderer.material.SetColor("_Color1", dispenerScript._flavorConfig.flavorData[_proceduralFlavor[i]].creamColor);
                        if (ColorUtility.ToHtmlStringRGBA(_sourceMat.GetColor("_Color2")) == ColorUtility.ToHtmlStringRGBA(dispenerScript._flavorConfig.flavorData[_flavorIds[i]].creamColor))
                            renderer.material.SetColor("_Color2", dispenerScript._flavorConfig.flavorData[_proceduralFlavor[i]].creamColor);
                    }
                }   
                // Destroy releases the temporary copy used only for the comparisons.
                Destroy(_sourceMat);
            }
        }
        yield return new WaitForSeconds(1);
        decorationPanel.SetActive(true);
    }
    /// <summary>
    /// Scans slots from 0 and stops at the first missing one, so entries after a gap are not
    /// listed. If slot 0 is missing, child 2 of the gallery panel is shown.
    /// </summary>
    void populateGallery()
    {
        for (int i = 0; i < 999; i++)
        {
            if (ES2.Exists("galleryData_" + i))
            {
                Image _galleryItemImg = Instantiate(galleryItemPrefab, galleryItemContainer.position, Quaternion.identity, galleryItemContainer).GetChild(1).GetComponent<Image>();
                // A per-iteration copy, because a for loop's variable is shared by all lambdas
                // created in it.
                int _slot = i;
                _galleryItemImg.transform.parent.GetComponent<Button>().onClick.AddListener(() => StartCoroutine(showGalleryItem(_slot)));
                Texture2D _loadedTxr = ES2.LoadImage("galleryImg_" + i + ".png");
                // The sprite rect is fixed at 1024 by 1024, the size TakeScreenShot writes.
                _galleryItemImg.sprite = Sprite.Create(_loadedTxr, new Rect(0, 0, 1024, 1024), new Vector2(0f, 0f));
            }
            else
            {
                if(i == 0)
                    galleryPanel.transform.GetChild(2).gameObject.SetActive(true);
                break;
            }
        }
    }
    /// <summary>
    /// Either choice saves ratingGiven, which stops the session counter in loadData; true also
    /// opens the store page.
    /// </summary>
    public void openStoreForRating(bool param)
    {
        ratingPanel.SetActive(false);
        ES2.Save(true, "ratingGiven");
        if(param)
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.FenvaTo.Game49");
    }
    /// <summary>
    /// Takes negative amounts for spending; the balance is clamped at zero, saved and shown with a
    /// punch-scale effect.
    /// </summary>
    void addMoney(double amount)
    {
        iOSHapticController.instance.TriggerImpactMedium();
        money += amount;
        if (money < 0)
            money = 0;
        ES2.Save(money, "money");
        moneyLabel.text = calcUtils.FormatNumber(money);
        // Zero-duration scale resets the label to 1 so repeated punches start from the base size.
        moneyLabel.DOScale(1f, 0f);
        moneyLabel.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 10, 1);
    }
    public void addGem(double amount)
    {
        iOSHapticController.instance.TriggerImpactMedium();
        gem += amount;
        if (gem < 0)
            gem = 0;
        ES2.Save(gem, "gem");
        foreach (TextMeshProUGUI tmp in gemLabel)
        {
            tmp.text = calcUtils.FormatNumber(gem);
            tmp.DOScale(1f, 0f);
            tmp.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 10, 1);
        }
        // Refreshes the shop only while it is open, so its prices reflect the new gem count.
        if (shopManagerScript.gameObject.activeSelf)
            shopManagerScript.updateShop();
    }
    /// <summary>
    /// The cost is read before bg increments: with bg at 2 it pays 200 * 1.2^2 = 288, then bg
    /// becomes 3. The button hides once every background element is shown, and interactable uses
    /// the next cost.
    /// </summary>
    public void upgradeShop()
    {
        addMoney(-getShopUpgradeCost());
        int _id = ES2.Exists("bg") ? ES2.Load<int>("bg") : 0;
        ES2.Save(_id + 1, "bg");
        bgElements[_id].gameObject.SetActive(true);
        if (_id + 1 >= bgElements.Length)
            shopUpgradeBtn.gameObject.SetActive(false);
        else
        {
            shopUpgradeBtn.GetChild(2).GetComponent<TextMeshProUGUI>().text = calcUtils.FormatNumber(getShopUpgradeCost());
        }
        shopUpgradeBtn.GetComponent<Button>().interactable = (money >= getShopUpgradeCost());
    }
    /// <summary>
    /// 200 * 1.2^bg: 200 for the first upgrade, 240 for the second. 1.2f is a float literal widened
    /// to double, so the factor is very slightly above 1.2.
    /// </summary>
    double getShopUpgradeCost()
    {
        double _base = 200;
        double _exponent = 1.2f;
        int bgId = ES2.Exists("bg") ? ES2.Load<int>("bg") : 0;
        return (_base * Math.Pow(_exponent, bgId));
    }
    /// <summary>
    /// The first press enables the Animator; later presses call spawnGems. While the double button
    /// is hidden, the open button is hidden and, at 100 percent, the double button is shown if the
    /// double_mfzs ad is ready, otherwise the nothanksbtn under mysteryPanel is shown. If the
    /// double button was already showing, it is hidden.
    /// </summary>
    public void playMysteryBoxAnimation()
    {
        if (!mysteryBoxT.GetComponent<Animator>().enabled)
            mysteryBoxT.GetComponent<Animator>().enabled = true;
        else
            mysteryBoxT.GetComponent<mysteryBox>().spawnGems();
        if (!mysteryBoxDoubleBtn.activeSelf)
        {
            mysteryBoxOpenBtn.SetActive(false);
            if (ProgressInt == 100)
            {
                if (!IsAdReady("double_mfzs", mysteryBoxDoubleBtn))
                {
                    GameObject.Find("mysteryPanel").transform.Find("nothanksbtn").gameObject.SetActive(true);//不感兴趣
                return;
                }
                
            }
        }
        else
            mysteryBoxDoubleBtn.SetActive(false);
    }

    /// <summary>
    /// Prices come in groups of nine shop items: 0 to 8 cost 100 gems, 9 to 17 cost 150, 18 to 26
    /// cost 200 and 27 to 35 cost 250; from index 36 cost stays 0, so such a locked item counts as
    /// affordable. Without a saved list, 100 gems is enough.
    /// </summary>
    bool canBuyAnyCone()
    {
        if (ES2.Exists("unlockedCones"))
        {
            List<int> _conesList = ES2.LoadList<int>("unlockedCones");
            // Every shop item already unlocked means nothing is left to buy.
            if (_conesList.Count == shopManagerScript.items.Length)
                return false;
            for (int i = 0; i < shopManagerScript.items.Length; i++)
            {
                if (!_conesList.Contains(i))
                {
                    int bracket = i / 9;
                    int cost = 0;
                    switch (bracket)
                    {
                        case 0:
                            cost = 100;
                            break;
                        case 1:
                            cost = 150;
                            break;
                        case 2:
                            cost = 200;
                            break;
                        case 3:
                            cost = 250;
                            break;
                    }
                    if (gem >= cost)
                        return true;
                }
            }
            return false;
        }
        else
        {
            if (gem >= 100)
                return true;
            return false;
        }
    }
    /// <summary>
    /// Forwards to PayManager.Instance.OpenMoreGame.
    /// </summary>
    public void clickMoreGame()
    {
        PayManager.Instance.OpenMoreGame();
    }
}
