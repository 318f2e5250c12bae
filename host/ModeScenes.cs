// Host: the five mode scenes (Model1, Model2, Model3, Model7, OtherMode) and the prefabs they use
// (stands in for the Unity scene files and prefab assets of the game modes).
using CalbeTor;
using OneUI;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

public static partial class Scenes
{
    // Board area of the 5x5 modes: columns x = -4.2 .. 4.2, rows y = 2.2 .. -6.2, 2.1 apart.
    static readonly Vector2 BoardCenter = new Vector2(0f, -2f);
    static readonly Vector2 BoardSize = new Vector2(10.6f, 10.6f);

    // The tray of Merge Seven (where SevenCtrlManager puts its drag copies too).
    static readonly Vector3 SevenTrayPos = new Vector3(0f, -6.45f, 0f);

    // Prefab assets handed to inspector fields; rebuilt when an engine reset destroyed them.
    static GameObject chessAsset;
    static GameObject chessTwoAsset;
    static GameObject oneParticleAsset;
    static GameObject twoParticleAsset;
    static GameObject scorePopAsset;
    static GameObject scrollDecorAsset;

    static void RegisterModePrefabs()
    {
        Engine.RegisterPrefab("Prefabs/chessPrefab", ChessAsset());
        Engine.RegisterPrefab("Prefabs/ChessTwo", ChessTwoAsset());
        // The same prefabs in the asset bundles InitManager names (ChessBoardUtil.LoadPrefabFromBundle),
        // in the bundle folders AssetBundlePaths names.
        string bundles = Application.dataPath + "!assets/Assetbundles/prefab/";
        Engine.RegisterPrefab(bundles + InitManager.chessABName + "/" + InitManager.chessName, ChessAsset());
        Engine.RegisterPrefab(bundles + InitManager.particleABName + "/" + InitManager.particleName, ChessTwoAsset());
    }

    // ---------------------------------------------------------------- prefabs

    // A board tile: Chess on the root, child 0 the tile sprite, child 1 the number label.
    static GameObject ChessAsset()
    {
        if (chessAsset == null)
        {
            chessAsset = Asset("chessPrefab");
            Add<Chess>(chessAsset);
            ChessLook(chessAsset.transform);
        }
        return chessAsset;
    }

    // The sprite and label children every tile-like object carries.
    static void ChessLook(Transform parent)
    {
        SpriteObj("Sprite", parent, null);
        TextMesh tm = TextMeshObj("Text", parent, "", new Vector3(0f, 0f, -0.1f));
        tm.fontSize = 100;
    }

    // The glow under a selected tile of MakeTen / 2N: child 0 holds the particles and their renderer.
    static GameObject ChessTwoAsset()
    {
        if (chessTwoAsset == null)
        {
            chessTwoAsset = Asset("ChessTwo");
            GameObject glow = Hidden(Obj("Glow", chessTwoAsset.transform));
            Add<ParticleSystem>(glow);
            Add<Renderer>(glow);
        }
        return chessTwoAsset;
    }

    // Plus One's pooled effect: Particle on the root, child 0 the merge burst, child 1 the failed-tap puff.
    static GameObject OneParticleAsset()
    {
        if (oneParticleAsset == null)
        {
            oneParticleAsset = Asset("ParticlePrefab");
            Add<Particle>(oneParticleAsset);
            Add<ParticleSystem>(Hidden(Obj("MergeBurst", oneParticleAsset.transform)));
            Add<ParticleSystem>(Hidden(Obj("FailPuff", oneParticleAsset.transform)));
        }
        return oneParticleAsset;
    }

    // Match Two's pooled highlight: child 0 holds the particles.
    static GameObject TwoParticleAsset()
    {
        if (twoParticleAsset == null)
        {
            twoParticleAsset = Asset("ChessParticle");
            GameObject glow = Hidden(Obj("Glow", twoParticleAsset.transform));
            Add<ParticleSystem>(glow);
            Add<Renderer>(glow);
        }
        return twoParticleAsset;
    }

    // Floating "+score": a TextMesh child and a RewardProgress that flies it.
    static GameObject ScorePopAsset()
    {
        if (scorePopAsset == null)
        {
            scorePopAsset = Asset("ScorePop");
            Add<RewardProgress>(scorePopAsset);
            TextMeshObj("Text", scorePopAsset.transform, "", new Vector3(0f, 0f, -0.2f));
        }
        return scorePopAsset;
    }

    // Crazy-time decor: a sprite that rises and removes itself.
    static GameObject ScrollDecorAsset()
    {
        if (scrollDecorAsset == null)
        {
            scrollDecorAsset = Asset("ScrollDecor");
            SpriteRenderer sr = Add<SpriteRenderer>(scrollDecorAsset);
            sr.sprite = Spr("Sprites/BG/y");
            Add<ScrollBlockMove>(scrollDecorAsset);
        }
        return scrollDecorAsset;
    }

    // ---------------------------------------------------------------- shared scene parts

    // The two cameras every mode scene holds: the main one and the scissors view (off).
    static GameObject ModeCameras()
    {
        MainCamera();
        Camera scissors = Obj("ScciorCamera", null, new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
        scissors.enabled = false;
        return scissors.gameObject;
    }

    // The board input object: the mode's Ctrl script (added by the caller) and its collider.
    static GameObject ModeCtrlObject(string name, Vector2 center, Vector2 size)
    {
        GameObject go = Obj(name);
        BoxCollider2D box = Collider(go, size.x, size.y);
        box.offset = center;
        return go;
    }

    static AudioClip[] ModeClips()
    {
        string[] names = { "mode1click", "putoff", "mode3Move", "good", "nice", "excellent", "Clear", "timeCnt", "crazytime", "good", "nice", "excellent" };
        AudioClip[] clips = new AudioClip[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            clips[i] = Resources.Load<AudioClip>("Audio/" + names[i]);
        }
        return clips;
    }

    // Everything CommonUIManager reads, under the canvas, with its buttons wired (restart and sound
    // to the mode's own handlers); returns the canvas for the mode's own parts.
    static Transform ModeCommonUi(CommonUIManager ui, System.Action restart, System.Action sound)
    {
        ui.ScciorCamera = ModeCameras();

        Transform canvas = Canvas();

        // mode title, one per language (TwoModeUIManager writes the Text child of the one it uses)
        ui.ModeCh = Ui("ModeCh", canvas, new Vector3(0f, 880f, 0f));
        UiText("ModeChTxt", ui.ModeCh.transform);
        ui.ModeEn = Ui("ModeEn", canvas, new Vector3(0f, 880f, 0f));
        UiText("ModeEnTxt", ui.ModeEn.transform);

        // score
        ui.ScoreTxt = UiText("ScoreTxt", canvas, "0", new Vector3(0f, 780f, 0f));
        ui.BestScoreTxt = UiText("BestScoreTxt", canvas, "0", new Vector3(300f, 780f, 0f));

        // progress colours towards crazy time
        Transform progress = Ui("Progress", canvas, new Vector3(0f, 700f, 0f)).transform;
        ui.ProgressImgs = new Image[5];
        for (int i = 0; i < ui.ProgressImgs.Length; i++)
        {
            Image seg = UiImage("Progress" + i, progress, null, new Vector3(-240f + 120f * i, 0f, 0f));
            seg.color = new Color(0.68f, 0.75f, 0.76f, 1f);
            seg.gameObject.AddComponent<ProgressFlash>();
            ui.ProgressImgs[i] = seg;
        }

        // game buttons: restart, sound, tools and their totals, the free-tools timer
        ui.GameControls = Ui("GameControls", canvas);
        Transform controls = ui.GameControls.transform;
        UiButton("RestartBtn", controls, null, new Vector3(-400f, 880f, 0f)).onClick.AddListener(restart);
        Button soundBtn = UiButton("SoundBtn", controls, null, new Vector3(400f, 880f, 0f));
        soundBtn.onClick.AddListener(sound);
        ui.SoundImg = soundBtn.GetComponent<Image>();
        ui.ScciorBtn = UiButton("ScciorBtn", controls, null, new Vector3(-300f, -820f, 0f));
        ui.ScciorBtn.onClick.AddListener(ui.PressScciorBtn);
        ui.TotalScciorTxt = UiText("TotalScciorTxt", controls, "0", new Vector3(-250f, -780f, 0f));
        ui.FreashBtn = UiButton("FreashBtn", controls, null, new Vector3(0f, -820f, 0f));
        ui.FreashBtn.onClick.AddListener(ui.PressFreashBtn);
        ui.TotalFreashTxt = UiText("TotalFreashTxt", controls, "0", new Vector3(50f, -780f, 0f));
        ui.FreeTimeTxt = UiText("FreeTimeTxt", controls, "00:00", new Vector3(-400f, -900f, 0f));
        ui.ShakeTip = Hidden(Ui("ShakeTip", controls, new Vector3(-150f, -700f, 0f)));
        UiImage("ShakeTipImg", ui.ShakeTip.transform);

        // free tools offer
        ui.FreePanel = Hidden(Ui("FreePanel", canvas));
        UiImage("FreePanelBg", ui.FreePanel.transform);
        UiButton("FreeToolsBtn", ui.FreePanel.transform, "Free").onClick.AddListener(ui.PressFreeTools);

        // crazy time banner
        ui.CrazyTimePanel = Hidden(Ui("CrazyTimePanel", canvas, new Vector3(0f, 600f, 0f)));
        UiImage("CrazyTimeBg", ui.CrazyTimePanel.transform);
        ui.CrazyTimeTxt = UiText("CrazyTimeTxt", ui.CrazyTimePanel.transform, "30");

        // short tip ("No resources"): rises and fades each time it is shown
        ui.PopTipTxt = UiText("PopTipTxt", canvas, "", new Vector3(0f, 0f, 0f));
        ui.PopTipTxt.gameObject.AddComponent<PoptipMove>();
        ui.PopTipTxt.gameObject.AddComponent<PoptipAlfa>();
        ui.PopTipTxt.gameObject.SetActive(false);

        // confetti at the start of crazy time
        GameObject fx = Ui("SuccessEffect", canvas);
        SuccessEffect effect = Add<SuccessEffect>(fx);
        effect.transBase = Ui("ConfettiBase", fx.transform).transform;
        effect.effectImg = ConfettiPrefab();

        // praise pop-up
        ui.Good = Hidden(Ui("Good", canvas, new Vector3(0f, 300f, 0f)));
        UiImage("GoodImg", ui.Good.transform, Spr("Sprites/English/good"));

        // tutorial
        ui.TeachPanel = Hidden(Ui("TeachPanel", canvas));
        ui.TeachOnePic = UiImage("TeachOnePic", ui.TeachPanel.transform, null, new Vector3(0f, 300f, 0f));
        ui.TeachTwoPic = UiImage("TeachTwoPic", ui.TeachPanel.transform, null, new Vector3(0f, -300f, 0f));
        UiButton("TeachCloseBtn", ui.TeachPanel.transform, "OK", new Vector3(0f, -800f, 0f)).onClick.AddListener(ui.CloseTeachPanel);

        // sounds
        ui.OprationMusicManager = Obj("OprationMusicManager");
        AudioOn(ui.OprationMusicManager);
        ui.ScoreMusicManager = Obj("ScoreMusicManager");
        AudioOn(ui.ScoreMusicManager);
        ui.ClipArray = ModeClips();

        // effects layer over the board, and the prefabs it spawns
        ui.crazyParticle = Obj("crazyParticle");
        ui.ScorePopPrefab = ScorePopAsset();
        ui.ScrollDecorPrefab = ScrollDecorAsset();

        return canvas;
    }

    static Image[] ModeHealthBar(Transform canvas)
    {
        Transform bar = Ui("Health", canvas, new Vector3(0f, 620f, 0f)).transform;
        Image[] health = new Image[5];
        for (int i = 0; i < health.Length; i++)
        {
            health[i] = UiImage("Health" + i, bar, null, new Vector3(-200f + 100f * i, 0f, 0f));
        }
        return health;
    }

    // ---------------------------------------------------------------- Plus One

    static void BuildModel1()
    {
        GameObject uiGo = Obj("UIManager");
        OneUIManager ui = Add<OneUIManager>(uiGo);
        Transform canvas = ModeCommonUi(ui, ui.PressRestart, ui.PrssSoundBtn);

        ui.HealthArr = ModeHealthBar(canvas);

        ui.RevivalPanel = Hidden(Ui("RevivalPanel", canvas));
        ui.Revival_CH = Hidden(Ui("Revival_CH", ui.RevivalPanel.transform));
        UiText("RevivalChTxt", ui.Revival_CH.transform, "观看视频复活");
        ui.Revival_EN = Hidden(Ui("Revival_EN", ui.RevivalPanel.transform));
        UiText("RevivalEnTxt", ui.Revival_EN.transform, "Watch a video to revive");
        ui.RevivalTimeTxt = UiText("RevivalTimeTxt", ui.RevivalPanel.transform, "5");
        UiButton("WatchVideoBtn", ui.RevivalPanel.transform, "Revive").onClick.AddListener(ui.WatchVideoForRevival);
        UiButton("NotWatchBtn", ui.RevivalPanel.transform, "No thanks").onClick.AddListener(ui.NotWatchVideoBtn);

        GameObject initGo = Obj("InitManager");
        OneInitManager init = Add<OneInitManager>(initGo);
        init.Prefab = ChessAsset();

        GameObject ctrlGo = ModeCtrlObject("CtrlManager", BoardCenter, BoardSize);
        OneCtrlManager ctrl = Add<OneCtrlManager>(ctrlGo);
        ctrl.ParticlePrefab = OneParticleAsset();
        ctrl.ChessPrefab = ChessAsset();

        ui.InitManager = initGo;
        ui.CtrlManager = ctrlGo;
    }

    // ---------------------------------------------------------------- Match Two

    static void BuildModel2()
    {
        // TwoUIManager.Start reads the board TwoInitManager.Start builds, so the board comes first.
        GameObject initGo = Obj("InitManager");
        TwoInitManager init = Add<TwoInitManager>(initGo);
        init.Prefab = ChessAsset();

        GameObject ctrlGo = ModeCtrlObject("CtrlManager", BoardCenter, BoardSize);
        TwoCtrlManager ctrl = Add<TwoCtrlManager>(ctrlGo);
        ctrl.ChessPrefab = ChessAsset();
        ctrl.ParticlePrefab = TwoParticleAsset();

        GameObject uiGo = Obj("UIManager");
        TwoUIManager ui = Add<TwoUIManager>(uiGo);
        Transform canvas = ModeCommonUi(ui, ui.PressReStart, ui.PressSoundBtn);

        Transform next = Ui("Next", canvas, new Vector3(350f, 650f, 0f)).transform;
        ui.NextLanguageTxt = UiText("NextLanguageTxt", next, "Next", new Vector3(0f, 80f, 0f));
        ui.NextNumberImage = UiImage("NextNumberImage", next);
        ui.NextNumberTxt = UiText("NextNumberTxt", next, "1");

        ui.InitManager = initGo;
        ui.CtrlManager = ctrlGo;
    }

    // ---------------------------------------------------------------- Add Three

    static void BuildModel3()
    {
        // ThreeInitManager.Awake already uses ThreeUIManager.Instance, so the UI wakes first.
        GameObject uiGo = Obj("UIManager");
        ThreeUIManager ui = Add<ThreeUIManager>(uiGo);
        Transform canvas = ModeCommonUi(ui, ui.PressReStart, ui.PressSoundBtn);

        Transform next = Ui("Next", canvas, new Vector3(350f, 650f, 0f)).transform;
        ui.NextLanguageTxt = UiText("NextLanguageTxt", next, "Next", new Vector3(0f, 80f, 0f));
        ui.NextNumberImg = UiImage("NextNumberImg", next);
        ui.NextNumberTxt = UiText("NextNumberTxt", next, "1");

        ui.AddMusicManager = Obj("AddMusicManager");
        AudioOn(ui.AddMusicManager, "Audio/mode3Move");

        GameObject initGo = Obj("InitManager");
        ThreeInitManager init = Add<ThreeInitManager>(initGo);
        init.Prefab = ChessAsset();

        GameObject ctrlGo = ModeCtrlObject("CtrlManager", BoardCenter, BoardSize);
        ThreeCtrlManager ctrl = Add<ThreeCtrlManager>(ctrlGo);
        ctrl.Chess = ChessAsset();

        ui.InitManager = initGo;
        ui.CtrlManager = ctrlGo;
    }

    // ---------------------------------------------------------------- Merge Seven

    static void BuildModel7()
    {
        GameObject uiGo = Obj("UIManager");
        SevenUIManager ui = Add<SevenUIManager>(uiGo);
        Transform canvas = ModeCommonUi(ui, ui.PressRestart, ui.PressSoundBtn);

        UiButton("NextOneBtn", ui.GameControls.transform, null, new Vector3(300f, -820f, 0f)).onClick.AddListener(ui.VideoRewardNewChess);
        ui.TotalNextOneTxt = UiText("TotalNextOneTxt", ui.GameControls.transform, "0", new Vector3(350f, -780f, 0f));
        Image rotate = UiImage("Rotate", canvas, null, new Vector3(0f, -600f, 0f));

        // The tray: slot 0 a single block, slot 1 a pair (left/right at -0.8 / 0.8), both shown by
        // SevenInitManager when it deals.
        GameObject place = Obj("NewChessPlace", null, SevenTrayPos);
        GameObject single = Hidden(Obj("NewChessOne", place.transform));
        GameObject singleCube = Obj("Cube", single.transform);
        singleCube.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        ChessLook(singleCube.transform);
        GameObject pair = Hidden(Obj("NewChessTwo", place.transform));
        for (int i = 0; i < 2; i++)
        {
            GameObject cube = Obj(i == 0 ? "CubeA" : "CubeB", pair.transform, new Vector3(i == 0 ? -0.8f : 0.8f, 0f, 0f));
            cube.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            ChessLook(cube.transform);
        }
        GameObject[] tray = { single, pair };

        GameObject clear = Hidden(Obj("ClearEffect"));
        Add<SpriteRenderer>(clear).sprite = Spr("Sprites/English/clear");
        Add<ParticleSystem>(clear);

        GameObject initGo = Obj("InitManager");
        SevenInitManager init = Add<SevenInitManager>(initGo);
        init.Prefab = ChessAsset();
        init.NewChessArray = tray;
        init.Rotate = rotate;

        // The collider covers the board, the tray and the finger 2 units below a dragged block.
        GameObject ctrlGo = ModeCtrlObject("CtrlManager", new Vector2(0f, -2.75f), new Vector2(10f, 12.5f));
        SevenCtrlManager ctrl = Add<SevenCtrlManager>(ctrlGo);
        ctrl.ChessPrefab = ChessAsset();
        ctrl.NewChessArr = new GameObject[] { single, pair };
        ctrl.ClearPrefab = clear;

        ui.InitManager = initGo;
        ui.CtrlManager = ctrlGo;
    }

    // ---------------------------------------------------------------- Make Ten and 2N

    static void BuildOtherMode()
    {
        GameObject uiGo = Obj("UIManager");
        TwoModeUIManager ui = Add<TwoModeUIManager>(uiGo);
        Transform canvas = ModeCommonUi(ui, ui.PressRestart, ui.PressSoundBtn);

        Transform sum = Ui("Sum", canvas, new Vector3(350f, 650f, 0f)).transform;
        ui.SumNumberImg = Hidden(UiImage("SumNumberImg", sum).gameObject).GetComponent<Image>();
        ui.SumNumberTxt = Hidden(UiText("SumNumberTxt", sum, "0").gameObject).GetComponent<Text>();

        // InitManager adds TenInitManager / TwoNInitManager on a new object and the Ctrl script
        // on PlayGround at run time, by the chosen mode.
        GameObject initGo = Obj("InitManager");
        InitManager init = Add<InitManager>(initGo);

        GameObject playGround = ModeCtrlObject("PlayGround", BoardCenter, BoardSize);
        init.PlayGround = playGround;

        ui.InitManager = initGo;
        ui.CtrlManager = playGround;
    }
}
