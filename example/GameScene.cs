// Builds scene 0 in code, as the editor's scene would hold it: the objects, their components and the
// inspector references between them. Art is blank placeholders.
using System;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Build wires objects in dependency order, so a reference such as the mystery box's destinationT
/// is set only after the object it points to exists.
/// </summary>
public static class GameScene
{
    public static void Register()
    {
        // Build is handed to Engine for scene 0 rather than called here.
        Engine.RegisterScene(0, Build);
    }

    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local position, rotation and scale as they are
        // instead of preserving its world placement; a null parent leaves it at the root.
        if (parent != null) go.transform.SetParent(parent, false);
        // The flag is applied after parenting, so a child made with active true still stays hidden
        // while any ancestor is inactive.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        // Each call makes a new object for the component; two calls never share one.
        return Obj(name, parent, active).AddComponent<T>();
    }

    static TextMeshProUGUI Label(string name, Transform parent, string text = "")
    {
        var label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick, bool active = true)
    {
        var button = Add<Button>(name, parent, active);
        // A null action leaves the button with no listener here, as for the tap buttons, the shop
        // button and the consent play button.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Transform Prefab(string name, params Type[] components)
    {
        // Components are given as types at construction, so callers fetch them with GetComponent
        // afterwards, as the layer and topping loops do.
        return Engine.Asset(new GameObject(name, components)).transform;
    }

    static Material Mat(string property, Color color)
    {
        // Each call makes a distinct material, so a later SetColor on the returned one, as for
        // _Color2, changes only that material.
        var m = new Material();
        m.SetColor(property, color);
        return m;
    }

    /// <summary>An object whose child 0 is lit by the starFx on child 1, as the stars are made.</summary>
    static Transform Star(string name, Transform parent)
    {
        // Both children start inactive, and creation order makes lit child 0 and fx child 1.
        Transform star = Obj(name, parent).transform;
        GameObject lit = Obj("lit", star, false);
        Add<starFx>("fx", star, false).activeT = lit;
        return star;
    }

    static GameObject Fx(string name, float delay, Transform parent = null)
    {
        // The effect object starts inactive and its timedDisabler gets the given delay; callers
        // here pass 1 or 2.
        GameObject fx = Obj(name, parent, false);
        fx.AddComponent<timedDisabler>().delay = delay;
        return fx;
    }

    static void Build()
    {
        // The MainCamera tag is what Unity's Camera.main looks up.
        Obj("Main Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
        Obj("vallavia").AddComponent<vallavia>();
        Obj("UmengAnalytics").AddComponent<UmengAnalytics>();
        Obj("haptics").AddComponent<iOSHapticController>();
        // Two named sounds: a looping background track at half volume and a looping pour sound at
        // full volume.
        Add<SoundManager>("SoundManager").sounds = new[]
        {
            new Sound { name = "BGM", clip = new AudioClip { name = "bgm" }, volume = 0.5f, pitch = 1, loop = true },
            new Sound { name = "MakeIceCream", clip = new AudioClip { name = "pour" }, volume = 1, pitch = 1, loop = true },
        };

        gameManager gm = Add<gameManager>("manager");
        gm.gameObject.tag = "manager";
        // Both configs load from Resources; levelConfig must load, because its levelData sets how
        // many ice-cream prefabs are built below.
        gm._levelConfig = Resources.Load<levelConfig>("levelConfig");
        gm._iceCreamConfig = Resources.Load<iceCreamConfig>("iceCreamConfig");
        flavorConfig flavors = Resources.Load<flavorConfig>("flavorConfig");
        gm.galleryCam = Add<Camera>("galleryCam");
        gm.targetCam = Add<Camera>("targetCam");
        // Three zeroed entries, the same count as the taps, tap buttons and customers made below.
        gm.proceduralFlavors = new int[3];

        // The dispenser: the tap and the plate are its two fixed children; strands follow them.
        CreamDispenser dispenser = Add<CreamDispenser>("dispenser");
        // The tap is created before the plate, so it is child 0 and the plate child 1; only the
        // tap is kept in a field.
        dispenser.creamTap = Obj("tap", dispenser.transform).transform;
        Obj("plate", dispenser.transform);
        dispenser.creamParticlePrefab = Prefab("creamParticle", typeof(CreamParticle)).gameObject;
        dispenser.creamStrandPrefab = Prefab("creamStrand", typeof(CreamSkin), typeof(MeshRenderer), typeof(MeshFilter)).gameObject;
        // The renderer and the machine each get a back-reference to the dispenser, so both links
        // are set right after each is made.
        dispenser.creamRenderer = Add<CreamRenderer>("creamRenderer");
        dispenser.creamRenderer.dispenser = dispenser;
        dispenser.creamMachineScript = Add<CreamMachine>("creamMachine");
        dispenser.creamMachineScript.dispenser = dispenser;
        dispenser.height = 2;
        dispenser.thickness = 0.2f;
        dispenser.rotationSpeed = 180;
        dispenser.pourInitialSpeed = 10;
        dispenser.pourGravity = -5;
        dispenser.armRadius = 1;
        // One material holds two colours, _Color1 and _Color2, both white here.
        dispenser.flavorMat = Mat("_Color1", Color.white);
        dispenser.flavorMat.SetColor("_Color2", Color.white);
        dispenser._flavorConfig = flavors;
        gm.dispenerScript = dispenser;

        // World objects.
        gm.cones = Enumerable.Range(0, 36).Select(i =>
        {
            cone c = Add<cone>("cone_" + i, null, false);
            c.holdingOffset = 0.5f;
            return c.transform;
        }).ToArray();
        gm.conePrefabs = Enumerable.Range(0, 36).Select(i => Prefab("conePrefab_" + i)).ToArray();
        // One ice-cream prefab per level, in levelData order, each with one layer per flavour and
        // then a swirl.
        gm.iceCreams = gm._levelConfig.levelData.Select((level, i) =>
        {
            Transform iceCream = Prefab("iceCream_" + i);
            for (int f = 0; f < level.flavors.Length; f++)
            {
                Transform layer = Prefab("layer_" + f, typeof(MeshRenderer));
                // A flavour id indexes flavorData, so every id in a level's flavors must be below
                // flavorData's length.
                layer.GetComponent<MeshRenderer>().sharedMaterial = Mat("_Color", flavors.flavorData[level.flavors[f]].creamColor);
                layer.SetParent(iceCream, false);
            }
            Transform swirl = Prefab("swirl", typeof(MeshRenderer));
            // The swirl blends the level's first two flavours, so every level needs at least two,
            // or reading flavors[1] throws.
            swirl.GetComponent<MeshRenderer>().sharedMaterial = Mat("_Color1", flavors.flavorData[level.flavors[0]].creamColor);
            swirl.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color2", flavors.flavorData[level.flavors[1]].creamColor);
            swirl.SetParent(iceCream, false);
            return iceCream;
        }).ToArray();
        gm.decorations = Enumerable.Range(0, 3).Select(i =>
        {
            Transform decoration = Prefab("decoration_" + i);
            // t runs from 0 to i + 1, so decoration_0 gets 2 toppings, decoration_1 gets 3 and
            // decoration_2 gets 4.
            for (int t = 0; t <= i + 1; t++)
            {
                Transform topping = Prefab("topping_" + t, typeof(MeshRenderer), typeof(toppings));
                topping.GetComponent<MeshRenderer>().sharedMaterial = Mat("_Color", Color.white);
                // Every topping gets the same three colours: red, green and yellow.
                topping.GetComponent<toppings>().toppingColors = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(1, 1, 0) };
                topping.SetParent(decoration, false);
            }
            return decoration;
        }).ToArray();
        // Each ice-cream type is given the same array reference, so all types share these three
        // decoration prefabs.
        foreach (iceCreamData type in gm._iceCreamConfig.iceCreamData)
            type.decorations = gm.decorations;

        // The customers are children of the randomCustomer object, and gm.customers gets that
        // parent, not the children.
        Transform customers = Add<randomCustomer>("customers").transform;
        for (int i = 0; i < 3; i++)
        {
            GameObject customer = Obj("customer_" + i, customers, false);
            customer.AddComponent<Animator>();
            customer.AddComponent<pickUp>();
            var skin = customer.AddComponent<skinColorChanger>();
            // Three skin materials from light to dark, and a single body renderer in smr.
            skin.skinMats = new[] { Mat("_Color", new Color(1, 0.8f, 0.6f)), Mat("_Color", new Color(0.8f, 0.6f, 0.4f)), Mat("_Color", new Color(0.5f, 0.35f, 0.25f)) };
            skin.smr = new[] { Add<SkinnedMeshRenderer>("body", customer.transform) };
            Add<Image>("emoji", customer.transform).gameObject.AddComponent<randomEmoji>().emojis = new[] { new Sprite { name = "happy" }, new Sprite { name = "wow" }, new Sprite { name = "love" } };
            Obj("hand", customer.transform).tag = "hand";
        }
        gm.customers = customers;
        gm.bgElements = Enumerable.Range(0, 3).Select(i => Obj("bg_" + i, null, false).transform).ToArray();
        // All these effects start inactive; the money effects get delay 1, the completed and
        // decorate effects delay 2.
        gm.moneyFxs = new[] { Fx("moneyFx", 1).transform, Fx("moneyFx2", 1).transform };
        gm.levelCompletedFx = Fx("levelCompletedFx", 2);
        gm.decorateFx = new[] { Fx("decorateFx_0", 2), Fx("decorateFx_1", 2) };
        scatterScript scatter = Add<scatterScript>("scatter");
        scatter.transform.position = new Vector3(0, 1, 0);
        scatter.prefab = Prefab("sprinkle");
        // Sprinkles are parented under the scatter object itself; equal min and max scale fix
        // their scale at 1.
        scatter.parent = scatter.transform;
        scatter.scatterRadius = 1;
        scatter.iteration = 5;
        scatter.minScale = scatter.maxScale = 1;
        scatter.maxRot = 360;

        // The canvas.
        Transform canvas = Obj("Canvas").transform;
        Transform menu = Obj("menuPanel", canvas).transform;
        gm.menuPanel = menu.gameObject;
        // The label starts with empty text; the string is set on its localisation component
        // instead.
        Label("title", menu).gameObject.AddComponent<localisation>().localisedText = "冰淇淋工厂";
        Transform game = Obj("gamePanel", canvas).transform;
        gm.gamePanel = game.gameObject;
        gm.framePanel = Obj("framePanel", canvas);
        gm.levelLabel = Label("levelLabel", game);
        gm.levelProgressBar = Add<Image>("levelProgressBar", game);
        // A fill of 0 is an empty bar.
        gm.levelProgressBar.fillAmount = 0;
        gm.moneyLabel = Label("moneyLabel", game);
        // The target image sits inside a targetFrame object, so that frame, not gamePanel, is its
        // parent.
        gm.targetImg = Add<Image>("targetImg", Obj("targetFrame", game).transform);
        gm.stars = Enumerable.Range(0, 3).Select(i => Star("star_" + i, game)).ToArray();
        // Both tutorial steps start hidden.
        gm.tutorial = new[] { Add<CanvasGroup>("tutorial_0", game, false).gameObject, Add<CanvasGroup>("tutorial_1", game, false).gameObject };
        Btn("restartBtn", game, gm.restartGame);
        Btn("homeBtn", game, gm.goHome);
        Transform tapsPanel = Obj("tapsPanel", game).transform;
        // Both arrays of three are made before the loop fills slot i.
        dispenser.taps = new Transform[3];
        dispenser.tapBtns = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Taps are world objects at the root, while their buttons live under tapsPanel, each
            // in a group with a flavour label beside it and a color image inside it.
            Transform tap = Obj("tap_" + i).transform;
            Add<MeshRenderer>("nozzle", tap).sharedMaterial = Mat("_Color", Color.white);
            dispenser.taps[i] = tap;
            Transform group = Obj("tapGroup_" + i, tapsPanel).transform;
            dispenser.tapBtns[i] = Btn("tapBtn_" + i, group, null).transform;
            Add<Image>("color", dispenser.tapBtns[i]);
            Label("flavorLabel_" + i, group);
        }

        Transform shopBtn = Btn("shopBtn", menu, null).transform;
        // The shop button has no listener here; its alert child starts hidden.
        gm.coneShopAlert = Obj("coneShopAlert", shopBtn, false);
        shine shineFx = shopBtn.gameObject.AddComponent<shine>();
        shineFx.shineT = Obj("shineT", shopBtn).transform;
        shineFx.offset = 50;
        shineFx.speed = 0.5f;
        shineFx.minDelay = 1;
        shineFx.maxDelay = 3;
        gm.hapticBtn = Btn("hapticBtn", menu, gm.toggleHaptic);
        // Both haptic state icons start hidden.
        Obj("hapticOn", gm.hapticBtn.transform, false);
        Obj("hapticOff", gm.hapticBtn.transform, false);
        // The string passed to showRewardedAd differs per button: gems here, mysteryBox and
        // decoration below.
        Btn("gemsBtn", menu, () => gm.showRewardedAd("gems"));
        Btn("moreGamesBtn", menu, gm.clickMoreGame);
        // The upgrade button starts hidden; its icon, title and cost label become children 0, 1
        // and 2 in that order.
        gm.shopUpgradeBtn = Btn("shopUpgradeBtn", menu, gm.upgradeShop, false).transform;
        Obj("icon", gm.shopUpgradeBtn);
        Label("title", gm.shopUpgradeBtn, "升级");
        Label("costLabel", gm.shopUpgradeBtn);
        PushItem push = Add<PushItem>("pushItem", menu);
        // The push item's VideoPlayer starts disabled, its own Button calls push.OnClick, and
        // bindObj points back at the same object.
        push.gameObject.AddComponent<VideoPlayer>().enabled = false;
        push.gameObject.AddComponent<RawImage>();
        push.gameObject.AddComponent<Button>().onClick.AddListener(push.OnClick);
        push.bindObj = push.gameObject;

        // The mystery box.
        Transform mystery = Obj("mysteryPanel", canvas, false).transform;
        gm.mysteryBoxPanel = mystery.gameObject;
        gm.mysteryBoxFillBar = Add<Image>("fillBar", Obj("bar", mystery).transform);
        gm.mysteryBoxProgressLabel = Label("mysteryBoxProgressLabel", mystery);
        // Next and no-thanks both call showMatchPanel; all four buttons start hidden.
        gm.mysteryBoxNextBtn = Btn("mysteryNextBtn", mystery, gm.showMatchPanel, false).gameObject;
        gm.mysteryBoxOpenBtn = Btn("mysteryOpenBtn", mystery, gm.playMysteryBoxAnimation, false).gameObject;
        gm.mysteryBoxDoubleBtn = Btn("mysteryDoubleBtn", mystery, () => gm.showRewardedAd("mysteryBox"), false).gameObject;
        Btn("nothanksbtn", mystery, gm.showMatchPanel, false);
        GameObject box = Obj("mysteryBox", mystery, false);
        // The box's Animator starts disabled, with a DOTweenAnimation alongside it.
        box.AddComponent<Animator>().enabled = false;
        box.AddComponent<DOTweenAnimation>();
        mysteryBox boxScript = box.AddComponent<mysteryBox>();
        // The gem range is 10 to 20.
        boxScript.minGems = 10;
        boxScript.maxGems = 20;
        boxScript.gemPrefab = Prefab("gem", typeof(Image));
        boxScript.amountPrefab = Prefab("gemAmount", typeof(TextMeshProUGUI));
        // Spawned gems and amounts go under the mystery panel.
        boxScript.parent = mystery;
        // mysteryBoxT holds the box's GameObject, not its Transform.
        gm.mysteryBoxT = box;

        // The match panel.
        Transform match = Obj("matchPanel", canvas, false).transform;
        gm.matchPanel = match.gameObject;
        gm.matchLabel = Label("matchLabel", match);
        gm.matchProgressBar = Add<Image>("matchProgressBar", match);
        gm.matchProgressBar.fillAmount = 0;
        gm.matchTargetImg = Add<Image>("matchTargetImg", match);
        gm.matchStars = Enumerable.Range(0, 3).Select(i => Star("matchStar_" + i, match)).ToArray();
        Transform buttons = Obj("btnContainer", match).transform;
        // Each reward label is a child of its button; collect calls goToNxtLvl, triple shows the
        // decoration reward ad.
        gm.collectLabel = Label("collectLabel", Btn("collectBtn", buttons, gm.goToNxtLvl).transform);
        gm.tripleCollectLabel = Label("tripleCollectLabel", Btn("tripleBtn", buttons, () => gm.showRewardedAd("decoration")).transform);

        gm.decorationPanel = Obj("decorationPanel", canvas, false);
        Btn("decorationHomeBtn", gm.decorationPanel.transform, gm.goHome);
        Transform gallery = Obj("galleryPanel", canvas, false).transform;
        gm.galleryPanel = gallery.gameObject;
        Label("galleryTitle", gallery, "画廊");
        gm.galleryItemContainer = Obj("galleryContainer", gallery).transform;
        // The empty-gallery label starts hidden.
        Label("galleryEmptyLabel", gallery, "空").gameObject.SetActive(false);
        gm.galleryItemPrefab = Prefab("galleryItem", typeof(Button));
        // These SetParent calls make frame child 0 and image child 1 of the gallery item prefab.
        Prefab("frame").SetParent(gm.galleryItemPrefab, false);
        Prefab("image", typeof(Image)).SetParent(gm.galleryItemPrefab, false);
        gm.galleryDecorationPanel = Obj("galleryDecorationPanel", canvas, false);
        gm.ratingPanel = Obj("ratingPanel", canvas, false);
        // Both rating buttons call openStoreForRating, yes with true and no with false.
        Btn("rateYesBtn", gm.ratingPanel.transform, () => gm.openStoreForRating(true));
        Btn("rateNoBtn", gm.ratingPanel.transform, () => gm.openStoreForRating(false));
        gm.gdprPanel = Obj("gdprPanel", canvas, false);
        // The consent panel's toggle and play button are handed to its gdpr component; the play
        // button gets no listener here.
        gdpr consent = gm.gdprPanel.AddComponent<gdpr>();
        consent.toggle = Obj("toggle", gm.gdprPanel.transform);
        consent.playBtn = Btn("playBtn", gm.gdprPanel.transform, null);

        // The cone shop: 36 cones in 4 pages of 9.
        Transform shop = Obj("shopPanel", canvas, false).transform;
        shopManager shopScript = shop.gameObject.AddComponent<shopManager>();
        gm.shopManagerScript = shopScript;
        // tierColors, tierNames and tierNamesChinese are parallel, four entries each, so tier k
        // reads index k in all three.
        shopScript.tierLabel = new[] { Label("tierLabel", shop), Label("tierLabelColored", shop) };
        shopScript.tierColors = new[] { new Color(0.6f, 0.6f, 0.6f), new Color(0.2f, 0.5f, 1), new Color(0.6f, 0.2f, 0.9f), new Color(1, 0.6f, 0.1f) };
        shopScript.tierNames = new[] { "COMMON", "RARE", "EPIC", "LEGENDARY" };
        shopScript.tierNamesChinese = new[] { "普通", "稀有", "史诗", "传说" };
        // The cost button unlocks a cone, and its cost label is its child.
        shopScript.costBtn = Btn("costBtn", shop, shopScript.unlockCone);
        shopScript.costLabel = Label("shopCostLabel", shopScript.costBtn.transform);
        shopScript.unlockFx = Add<Image>("unlockFx", shop);
        shopScript.unlockConfettiFx = Fx("unlockConfettiFx", 1, shop).transform;
        shopScript.scrollScript = Add<ScrollSnapRect>("scrollView", shop);
        shopScript.scrollScript.content = Obj("content", shopScript.scrollScript.transform).transform;
        // The same content object is both the scroll view's content and the shop's container, so
        // pages put here scroll.
        shopScript.container = shopScript.scrollScript.content;
        // UnityEvent listeners run in the order added, so the page changes first and updateShop
        // runs after it.
        Btn("nextPageBtn", shop, shopScript.scrollScript.NextScreen).onClick.AddListener(shopScript.updateShop);
        Btn("prevPageBtn", shop, shopScript.scrollScript.PreviousScreen).onClick.AddListener(shopScript.updateShop);
        shopScript.items = new Transform[36];
        for (int page = 0; page < 4; page++)
        {
            Transform pageT = Obj("page_" + page, shopScript.scrollScript.content).transform;
            // Pages sit 1080 apart along x: page 0 at 0, page 3 at 3240.
            pageT.localPosition = new Vector3(page * 1080, 0, 0);
            for (int i = page * 9; i < page * 9 + 9; i++)
            {
                // A copy per iteration is needed: the lambda would otherwise capture the shared
                // loop variable, and all nine items on page 0 would pass 9, its value when that
                // loop ends.
                int id = i;
                Transform item = Btn("item_" + i, pageT, () => shopScript.equipCone(id)).transform;
                // A 3 by 3 grid 300 apart, centred on the page: item 13 has 13 % 3 = 1, so x = 0,
                // and 13 % 9 / 3 = 1, so y = 0, the middle of page 1.
                item.localPosition = new Vector3((i % 3) * 300 - 300, (i % 9 / 3) * -300 + 300, 0);
                // Children in order: frame, lock, equipped, icon; equipped and icon start hidden,
                // lock shown.
                Obj("frame", item);
                Obj("lock", item);
                Obj("equipped", item, false);
                Obj("icon", item, false);
                shopScript.items[i] = item;
            }
        }
        // The game panel's gem label comes first and the shop's second.
        gm.gemLabel = new[] { Label("gemLabel", game), Label("shopGemLabel", shop) };
        // Set only now, because the gem label did not exist when the box was made.
        boxScript.destinationT = gm.gemLabel[0].transform;
    }
}
