// Host: the scenes Start (menu), Setting and End, and their prefabs (stand in for the Unity
// scene files Start.unity, Setting.unity, End.unity and the prefabs they reference).
using CalbeTor;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Colours for the six mode icons that BuildStart makes. Icon1 starts in IconOn and Icon2 to
    /// Icon6 start in IconOff. Player.Show prints a non-white image colour as a hex code, so
    /// IconOff (0.6 in each channel, 0.6 × 255 = 153) shows as =#999999.
    /// </summary>
    public static readonly Color IconOn = new Color(1f, 0.76f, 0.03f);
    public static readonly Color IconOff = new Color(0.6f, 0.6f, 0.6f);

    // The objects that the code keeps with DontDestroyOnLoad. Each has its own guard that
    // destroys the copy made when Start loads again.
    static void BuildPersistent()
    {
        // EvmetecUI, AdBreak and LogShowText are all created under this root. They therefore go
        // with it, and with its copy guard, when the object is kept across scene loads.
        GameObject evmetec = Obj("EvmetecDontDestroy");
        Add<EvmetecDontDestroy>(evmetec);
        Transform ui = Ui("EvmetecUI", evmetec.transform).transform;
        // The AdBreak image is deactivated only after its text child exists, so the child starts
        // hidden too and appears when something activates AdBreak.
        GameObject adBreak = UiImage("AdBreak", ui).gameObject;
        UiText("AdBreakText", adBreak.transform, "Ad break");
        adBreak.SetActive(false);
        // The log text starts empty. Player.Show lists only texts that are not empty, so this one
        // stays out of the listing until the code writes to it.
        UiText("LogShowText", ui, "");

        Add<InterTiming>(Obj("InterTiming"));
        Add<UseTiming>(Obj("UseTiming"));

        GameObject music = Obj("Music");
        // AudioOn returns the source it puts on the object, and looping is set on that source. The
        // click sound below keeps the default loop setting.
        AudioSource a = AudioOn(music, "Audio/bgm");
        a.loop = true;
        Add<MusicManager>(music);

        GameObject click = Obj("ClickSound");
        AudioOn(click, "Audio/mode1click");
        Add<BtnMusicManager>(click);
    }

    /// <summary>
    /// BuildPersistent runs every time Start is built, so each visit to the menu creates a fresh
    /// set of kept objects, and their guards remove the duplicates. The camera, SDK objects, canvas
    /// and menu widgets follow. Buttons are wired to components created earlier in this method, so
    /// a component has to be added before any listener that uses it.
    /// </summary>
    static void BuildStart()
    {
        BuildPersistent();
        MainCamera();

        // SDK and service objects of the menu.
        GameObject sdk = Obj("Sdk");
        // All of these SDK scripts share one object. Leaderboard, SocialShare, MoreGame and Rate
        // are kept in locals because the menu buttons below call them.
        Add<Statistics>(sdk);
        Leaderboard leaderboard = Add<Leaderboard>(sdk);
        SocialShare share = Add<SocialShare>(sdk);
        MoreGame moreGame = Add<MoreGame>(sdk);
        Rate rate = Add<Rate>(sdk);
        Add<ZenConfigRequest>(sdk);
        Add<ZenAdRequest>(sdk);
        Add<ConfigDownload>(Obj("ConfigDownload"));
        Add<PauseBehaviour>(Obj("Pause"));

        Transform canvas = Canvas();
        // Main goes on its own UI object under the canvas. Every widget reference Main reads is
        // assigned to its fields after this Add.
        Main main = Add<Main>(Ui("Main", canvas).gameObject);

        main.ModeTxt = UiText("ModeTxt", canvas, "Plus One");
        // The arrow buttons have no label (null) and sit mirrored at x -400 and 400, y 300. Each
        // is wired to Main's mode-choosing handlers.
        main.LeftBtn = UiButton("LeftBtn", canvas, null, new Vector3(-400f, 300f, 0f));
        main.RightBtn = UiButton("RightBtn", canvas, null, new Vector3(400f, 300f, 0f));
        main.LeftBtn.onClick.AddListener(main.LeftToChooseMode);
        main.RightBtn.onClick.AddListener(main.RightToChooseMode);
        main.MaxScoreTxt = UiText("MaxScoreTxt", canvas, "0");
        main.MaxNumberTxt = UiText("MaxNumberTxt", canvas, "0");
        main.CompleteTxt = UiText("CompleteTxt", canvas, "0");
        // The Play label is a child of the button, and Main keeps a reference to it as PlayTxt.
        Button play = UiButton("PlayBtn", canvas);
        main.PlayTxt = UiText("PlayTxt", play.transform, "Play");
        play.onClick.AddListener(main.SkipPlayingScene);
        UiButton("SettingBtn", canvas).onClick.AddListener(main.SkipSettingScene);
        UiButton("LeaderboardBtn", canvas).onClick.AddListener(leaderboard.ShowLeaderboard);
        UiButton("AchievementBtn", canvas).onClick.AddListener(leaderboard.ShowAchievement);
        UiButton("ShareBtn", canvas).onClick.AddListener(share.Share);
        UiButton("RateBtn", canvas).onClick.AddListener(rate.RateStar);
        UiButton("MoreGameLinkBtn", canvas).onClick.AddListener(moreGame.MoreGameLink);
        UiButton("BannerBtn", canvas).onClick.AddListener(moreGame.ShowBanner);
        UiButton("VideoBtn", canvas).onClick.AddListener(main.ShowVideoAdEnd);
        UiButton("InterBtn", canvas).onClick.AddListener(main.ShowInterstitialAd);

        Transform icons = Ui("Icons", canvas).transform;
        main.Image = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            // x = -375 + 150 × i gives -375, -225, -75, 75, 225, 375: six icons 150 apart and
            // centred on 0, at y 500.
            main.Image[i] = UiImage("Icon" + (i + 1), icons, null, new Vector3(-375f + 150f * i, 500f, 0f));
            main.Image[i].color = i == 0 ? IconOn : IconOff;
        }

        // Both arrays need five entries, in the label order that LanguageSet pairs them with:
        // title, mode, best, max, played.
        string[] ch = { "数字合成", "模式", "最佳分数", "最大数字", "游戏局数" };
        string[] en = { "Number Merge", "Mode", "Best Score", "Max Number", "Games Played" };
        // Each call returns six hidden objects: five labels and a tutorial picture. Their names
        // end in Ch or En, for example TitleCh or TitleEn.
        main.CH_Array = LanguageSet("Ch", canvas, ch);
        main.EN_Array = LanguageSet("En", canvas, en);

        // The splash logo over the menu.
        GameObject lantara = UiImage("Lantara", canvas).gameObject;
        main.lantara = lantara;
        main.lantaraLogo = UiImage("Logo", lantara.transform);

        // Remove ads: the Android group that IAP shows, with its remove and restore buttons (the
        // store buttons IAP hides are not in this scene).
        GameObject removeAndroid = Hidden(UiImage("RemoveAdAndroid", canvas).gameObject);
        // The remove and restore buttons are children of RemoveAdAndroid, which starts hidden, so
        // both stay hidden until IAP shows the group.
        Button removeBtn = UiButton("RemoveAdBtn", removeAndroid.transform, "去广告");
        Button restoreBtn = UiButton("RestoreBtn", removeAndroid.transform, "Restore");
        IAP iap = Add<IAP>(Ui("IAP", canvas));
        iap.removeADAndroid = removeAndroid;
        removeBtn.onClick.AddListener(iap.RemoveAds);
        restoreBtn.onClick.AddListener(iap.Restore_IAP);

        // ResetAD sits on its own button and holds the remove and restore buttons. Clicking it
        // calls AdLogSwitch on that component.
        Button resetBtn = UiButton("ResetAD", canvas);
        ResetAD reset = Add<ResetAD>(resetBtn.gameObject);
        reset.removeADButton = removeBtn;
        reset.restoreButton = restoreBtn;
        resetBtn.onClick.AddListener(reset.AdLogSwitch);

        BuildDate date = Add<BuildDate>(Ui("BuildDate", canvas));
        date.buildText = UiText("BuildText", canvas);
        // The build text is created and then hidden, so it does not appear until something turns
        // it on.
        date.buildText.gameObject.SetActive(false);

        BuildBuyUI(canvas);
        BuildRoles(canvas);
        // The more-games panel comes back inactive. MoreGameBtn opens it by activating the panel
        // directly, and the panel's own CloseBtn goes through the controller.
        GameObject moreGames = BuildMoreGames(canvas);
        UiButton("MoreGameBtn", canvas).onClick.AddListener(() => moreGames.SetActive(true));

        // The background sits at z 10 with a SpriteRenderer and a ScrollBackground. No sprite is
        // set here.
        GameObject bg = Obj("Background", null, new Vector3(0f, 0f, 10f));
        Add<SpriteRenderer>(bg);
        Add<ScrollBackground>(bg);
    }

    // Six language objects, the sixth the tutorial picture; all start hidden.
    static GameObject[] LanguageSet(string suffix, Transform canvas, string[] texts)
    {
        // Only the first five entries of texts are read, so an array with fewer than five throws
        // IndexOutOfRangeException. Slot 5 is always the tutorial image, named "Tutorial" plus the
        // suffix.
        GameObject[] r = new GameObject[6];
        string[] names = { "Title", "ModeLabel", "BestLabel", "MaxLabel", "PlayedLabel" };
        for (int i = 0; i < 5; i++)
        {
            r[i] = Hidden(UiText(names[i] + suffix, canvas, texts[i]).gameObject);
        }
        r[5] = Hidden(UiImage("Tutorial" + suffix, canvas).gameObject);
        return r;
    }

    // The purchase loading overlay and the rising tip.
    static void BuildBuyUI(Transform canvas)
    {
        BuyUICallback buy = Add<BuyUICallback>(Ui("BuyUI", canvas));
        // The Loading... text is a child of the hidden overlay, so it shows only while the overlay
        // is active.
        buy.loadingOverlay = Hidden(UiImage("LoadingOverlay", buy.transform).gameObject);
        UiText("LoadingText", buy.loadingOverlay.transform, "Loading...");
        // PopTip starts inactive. PoptipMove goes on the tip and PoptipAlfa on its text, which
        // splits the movement and the fade between the two objects.
        GameObject tip = Ui("PopTip", buy.transform);
        tip.SetActive(false);
        Add<PoptipMove>(tip);
        buy.popTip = tip;
        buy.popTipText = UiText("PopTipText", tip.transform);
        Add<PoptipAlfa>(buy.popTipText.gameObject);
    }

    static void BuildRoles(Transform canvas)
    {
        // The role strip sits at y -400 on the canvas. It holds three Role objects, each with a
        // Picture image, and a cancel button at local (200, 500).
        GameObject go = Ui("RoleScroll", canvas, new Vector3(0f, -400f, 0f));
        RoleScroll roles = Add<RoleScroll>(go);
        roles.roles = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            roles.roles[i] = Ui("Role" + (i + 1), go.transform);
            UiImage("Picture", roles.roles[i].transform);
        }
        roles.cancleButton = UiButton("RoleCancel", go.transform, null, new Vector3(200f, 500f, 0f)).gameObject;
    }

    // The more-games panel: the table fed by MoreGameTableViewController, hidden until opened.
    static GameObject BuildMoreGames(Transform canvas)
    {
        GameObject panel = Ui("MoreGamePanel", canvas);
        // The panel is deactivated before its children are made, so the title, table, controller
        // and buttons all start hidden with it.
        panel.SetActive(false);
        UiText("MoreGameTitle", panel.transform, "More Games");
        TableView table = Add<TableView>(Ui("TableView", panel.transform));
        MoreGameTableViewController ctrl = Add<MoreGameTableViewController>(Ui("MoreGameController", panel.transform));
        ctrl.m_tableView = table;
        // Every build of the panel gets the same cached cell prefab, not a new one.
        ctrl.m_cellPrefab = MoreGameCellPrefab();
        ctrl.moreGameUI = panel;
        UiButton("WebsiteBtn", panel.transform).onClick.AddListener(ctrl.OpenWebsite);
        UiButton("CloseBtn", panel.transform).onClick.AddListener(ctrl.CloseMoreGame);
        return panel;
    }

    /// <summary>
    /// The cell prefab is built on first use and then reused. It is rebuilt whenever the field
    /// reads as null.
    /// </summary>
    static MoreGameCell cellPrefab;

    static MoreGameCell MoreGameCellPrefab()
    {
        if (cellPrefab == null)
        {
            GameObject root = Asset("MoreGameCell");
            // Each cell is 1000 × 200. Its five parts (number, icon, title, subtitle, enter
            // button) are children that MoreGameCell keeps in fields.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(1000f, 200f);
            MoreGameCell cell = Add<MoreGameCell>(root);
            cell.numberText = UiText("Number", root.transform);
            cell.iconImage = UiImage("Icon", root.transform);
            cell.titleText = UiText("Title", root.transform);
            cell.subTitleText = UiText("SubTitle", root.transform);
            cell.enterButton = UiButton("EnterButton", root.transform, "进入");
            cellPrefab = cell;
        }
        return cellPrefab;
    }

    /// <summary>
    /// The Setting scene holds one camera, a Setting script and both language groups, hidden. It
    /// also has a sound button and a return button, both wired to Setting's handlers.
    /// </summary>
    static void BuildSetting()
    {
        MainCamera();
        Transform canvas = Canvas();
        Setting setting = Add<Setting>(Ui("Setting", canvas));
        setting.Setting_CH = Hidden(Ui("Setting_CH", canvas));
        UiText("SettingTitleCh", setting.Setting_CH.transform, "设置");
        UiText("SoundLabelCh", setting.Setting_CH.transform, "音效");
        setting.Setting_EN = Hidden(Ui("Setting_EN", canvas));
        UiText("SettingTitleEn", setting.Setting_EN.transform, "Settings");
        UiText("SoundLabelEn", setting.Setting_EN.transform, "Sound");
        setting.SoundBtn = UiButton("SoundBtn", canvas);
        setting.SoundBtn.onClick.AddListener(setting.PressSoundBtn);
        UiButton("ReturnBtn", canvas).onClick.AddListener(setting.ReturnMain);
    }

    /// <summary>
    /// The End scene has its own Rate object, separate from the one on Sdk in the Start scene,
    /// because PressComment and the rate prompt live here.
    /// </summary>
    static void BuildEnd()
    {
        MainCamera();
        Add<Rate>(Obj("Rate"));
        Transform canvas = Canvas();
        EndUIManager end = Add<EndUIManager>(Ui("EndUIManager", canvas));
        end.OverTxt = UiText("OverTxt", canvas, "Game Over");
        end.ScoreTxt = UiText("ScoreTxt", canvas, "0");
        end.BestLanguageTxt = UiText("BestLanguageTxt", canvas, "Best");
        end.BestTxt = UiText("BestTxt", canvas, "0");
        // The Max Number and Games Played labels exist in both languages and all start hidden. The
        // number texts next to them stay visible.
        end.MaxCh = Hidden(UiText("MaxCh", canvas, "最大数字").gameObject);
        end.MaxEn = Hidden(UiText("MaxEn", canvas, "Max Number").gameObject);
        end.MaxNumTxt = UiText("MaxNumTxt", canvas, "0");
        end.CountCn = Hidden(UiText("CountCn", canvas, "游戏局数").gameObject);
        end.CountEn = Hidden(UiText("CountEn", canvas, "Games Played").gameObject);
        end.CountTxt = UiText("CountTxt", canvas, "0");
        end.New = UiImage("New", canvas).gameObject;
        Button again = UiButton("AgainBtn", canvas);
        end.AgainTxt = UiText("AgainTxt", again.transform, "Again");
        again.onClick.AddListener(end.PressAgain);
        UiButton("HomeBtn", canvas).onClick.AddListener(end.PressHome);

        // The rate prompt, shown over the end screen.
        end.CommentPanel = Ui("CommentPanel", canvas);
        // The comment panel itself stays active, but both of its language texts start hidden.
        end.CommentChTxt = UiText("CommentChTxt", end.CommentPanel.transform, "喜欢这个游戏吗？给我们评个分吧！");
        end.CommentChTxt.gameObject.SetActive(false);
        end.CommentEnTxt = UiText("CommentEnTxt", end.CommentPanel.transform, "Enjoying the game? Please rate us!");
        end.CommentEnTxt.gameObject.SetActive(false);
        UiButton("RateBtn", end.CommentPanel.transform).onClick.AddListener(end.PressComment);
        UiButton("NotNowBtn", end.CommentPanel.transform).onClick.AddListener(end.PressNotComment);

        // Confetti.
        GameObject fx = Ui("SuccessEffect", canvas);
        SuccessEffect effect = Add<SuccessEffect>(fx);
        effect.transBase = Ui("ConfettiBase", fx.transform).transform;
        // This uses the same cached confetti prefab that the mode scenes pass to their
        // SuccessEffect.
        effect.effectImg = ConfettiPrefab();
    }

    /// <summary>
    /// The confetti prefab is built on first use, with a RectTransform and an Image, and shared by
    /// the End scene and the mode scenes. It is rebuilt whenever the field reads as null.
    /// </summary>
    static GameObject confettiPrefab;

    static GameObject ConfettiPrefab()
    {
        if (confettiPrefab == null)
        {
            confettiPrefab = Asset("Confetti");
            confettiPrefab.AddComponent<RectTransform>();
            confettiPrefab.AddComponent<Image>();
        }
        return confettiPrefab;
    }
}
