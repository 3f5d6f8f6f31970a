/*
 * Start builds four prefabs inside Engine.Prefab, which keeps them out of every scene's object
 * list, then registers one builder per scene name and asks for MainMenu. A builder runs only when
 * Engine.Frame loads its scene, so the static prefab fields must be filled before any builder
 * runs. Each scene begins with Common, which gives it a camera, a SoundPlayer and a LevelLoader,
 * then adds its own objects. Script fields are filled either directly or through Set for private
 * ones, and Make's active flag decides which objects start hidden.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of Unity: the prefabs and the scenes, built in code with the objects that the
/// scripts look up by field or by Find path.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Set once by Start and read later by the builders: MainMenu hands gameMaster and fixedManger
    /// to DataDisplay, and Level gives landEffect and dieEffect to Cat and CameraResize.
    /// </summary>
    static GameObject gameMaster, fixedManger, landEffect, dieEffect;

    /// <summary>Makes the prefabs, registers every scene's builder and loads MainMenu.</summary>
    public static void Start(GameServer server)
    {
        gameMaster = Engine.Prefab(() =>
        {
            var g = Make("GameMaster");
            g.AddComponent<ServicesManager>();
            // The UrlController points at the GameServer passed to Start.
            g.AddComponent<UrlController>().serverAddress = server.address;
            g.AddComponent<StartUp>();
            return g;
        });
        fixedManger = Engine.Prefab(() =>
        {
            var g = Make("fixedManger");
            var power = g.AddComponent<FixedManager>();
            power.powerBar = Make("powerBar", g);
            // The count Text is a child of powerBar, so hiding the bar in SetPowerShow hides the
            // number too.
            power.powerText = Make("count", power.powerBar).AddComponent<Text>();
            // Starts inactive; FixedManager's PowerEffect coroutine shows it for one second.
            power.powerEffect = Make("powerEffect", g, false);
            var toast = g.AddComponent<Toast>();
            // Starts hidden; ShowMessage activates it.
            toast.panel = Make("toast", g, false);
            toast.messageText = Make("message", toast.panel).AddComponent<Text>();
            return g;
        });
        landEffect = Engine.Prefab(() => Make("landEffect"));
        dieEffect = Engine.Prefab(() =>
        {
            var g = Make("dieEffect");
            g.AddComponent<PlayDie>();
            for (int i = 0; i < 4; i++)
            {
                var piece = Make("piece" + i, g);
                // Four pieces around the centre, 0.3 apart: i=0 gives (0.3, 0), i=1 (0, 0.3), i=2
                // (-0.3, 0), i=3 (0, -0.3), up to float rounding of the cosine.
                piece.transform.localPosition = new Vector3((float)Math.Cos(i * Math.PI / 2), (float)Math.Sin(i * Math.PI / 2)) * 0.3f;
                piece.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            }
            return g;
        });
        Engine.Scene("MainMenu", MainMenu);
        Engine.Scene("Levels", Levels);
        Engine.Scene("TestDrow", TestDrow);
        Engine.Scene("Settings", () => Common(16));
        // Every level name, lv1 up to Prefs.LevesNumber, shares the one Level builder, so all
        // levels have the same layout.
        for (int i = 1; i <= Prefs.LevesNumber; i++) Engine.Scene("lv" + i, Level);
        // LoadScene only records the name; the frame below builds MainMenu at its end, and the
        // Start methods of its scripts wait for the next frame, which Program runs.
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform);
        // While a scene builds, Engine does not wake anything; afterwards it wakes the roots, and
        // WakeTree skips any object made inactive here along with its children.
        g.SetActive(active);
        return g;
    }

    static GameObject At(GameObject g, float x, float y)
    {
        // Only x and y are placed; the object keeps its own z.
        g.transform.position = new Vector3(x, y, g.transform.position.z);
        return g;
    }

    // Fills a field the way Unity's inspector would, private ones too.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The object is active and parented, so the component wakes with its scene.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component, new() => Make(name, parent).AddComponent<T>();

    // The main camera, the SoundPlayer and the LevelLoader that every scene holds.
    static GameObject Common(float size)
    {
        var camera = Make("Main Camera");
        // Camera.main finds this camera by the MainCamera tag.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        // Menus use a size of 16; Level passes 12.
        camera.AddComponent<Camera>().orthographicSize = size;
        var sound = Make("SoundPlayer");
        sound.AddComponent<AudioSource>().clip = new AudioClip("music");
        var player = sound.AddComponent<SoundPlayer>();
        // Each clip name has to match a field of SoundPlayer, since Set looks fields up by name;
        // Figure and Star call PlaySound with "figure" and "star".
        foreach (var clip in new[] { "jump", "button", "figure", "star", "death", "win" }) Set(player, clip, new AudioClip(clip));
        Make("LevelLoader").AddComponent<LevelLoader>();
        return camera;
    }

    // Three stars, each lit or dark, as StarDisplay and LevelIco show them.
    static void Stars(object owner, GameObject parent)
    {
        // With i from 1 to 3 this fills star1Light to star3Dark; the lit ones start inactive and
        // the dark ones active, so all three stars first show dark.
        for (int i = 1; i <= 3; i++)
        {
            Set(owner, $"star{i}Light", Make($"star{i}Light", parent, false));
            Set(owner, $"star{i}Dark", Make($"star{i}Dark", parent));
        }
    }

    static void MainMenu()
    {
        Common(16);
        var menu = Make("Menu");
        var data = menu.AddComponent<DataDisplay>();
        data.totalScore = Add<Text>("totalScore", menu);
        data.currentLevel = Add<Text>("currentLevel", menu);
        data.redTips = Make("redTips", menu, false);
        data.GameMaster = gameMaster;
        data.fixedManger = fixedManger;
    }

    static void Levels()
    {
        Common(16);
        var list = Make("LevelList");
        var mask = Make("Mask", list);
        // The single LevelIco starts inactive under Mask and holds info, lock and number; its
        // stars go under info.
        var icon = Make("LevelIco", mask, false);
        var ico = icon.AddComponent<LevelIco>();
        var info = Make("info", icon);
        Set(ico, "infoObj", info);
        Set(ico, "lockObj", Make("lock", icon));
        Stars(ico, info);
        Set(ico, "tMP_Text", Add<TMP_Text>("number", icon));
        ico.redTips = Make("redTips", icon, false);
        var content = Make("Content", mask);
        // Chapters named 1 to 3 each get a level child; chapter 1 stops there, while chapters 2
        // and 3 also get an inactive suo holding stars/number and an inactive suo1.
        for (int i = 1; i <= 3; i++)
        {
            var chapter = Make(i.ToString(), content);
            Make("level", chapter);
            if (i == 1) continue;
            Add<Text>("number", Make("stars", Make("suo", chapter, false)));
            Make("suo1", chapter, false);
        }
        var scroll = list.AddComponent<ScrollFix>();
        scroll.content = Add<ScrollRect>("ScrollView", list);
        scroll.slider = Add<Slider>("Slider", list);
        scroll.starsText = Add<Text>("starsText", list);
    }

    // One layout for every level: the first tap drops the cat onto Figure1, a jump to the right lands
    // on Figure2 past the star and wins, a jump to the left falls into the DeathZone.
    static void Level()
    {
        // The camera is returned so that CameraResize and CameraFollow can be added to it.
        var camera = Common(12);
        // The cat starts 6 units above Figure1, which sits at the origin.
        var cat = At(Make("Cat"), 0, 6);
        cat.tag = "Player";
        cat.AddComponent<Rigidbody2D>();
        cat.AddComponent<CircleCollider2D>().radius = 0.5f;
        var sprite = Make("sprite", cat);
        sprite.AddComponent<Animator>();
        Make("light", sprite).AddComponent<SpriteRenderer>();
        var play = cat.AddComponent<Cat>();
        Set(play, "mySprite", sprite);
        Set(play, "tail", Add<TrailRenderer>("tail", cat));
        Set(play, "jumpParticles", Add<ParticleSystem>("particles", cat));
        Make("xiqu", cat, false);
        Set(play, "tapScreen", Make("tapScreen", cat, false));
        Set(play, "effect", landEffect);
        Set(play, "effectDie", dieEffect);

        // Each figure is a box 3 wide and 1 tall; Figure2 is 8 to the right and 1 lower than
        // Figure1.
        foreach (var (name, x, y, color) in new[] { ("Figure1", 0f, 0f, new Color(1, 0.5f, 0)), ("Figure2", 8f, -1f, new Color(0, 0.6f, 1)) })
        {
            var figure = At(Make(name), x, y);
            figure.tag = "Figure";
            figure.AddComponent<BoxCollider2D>().size = new Vector2(3, 1);
            figure.AddComponent<Figure>().FigureColor = color;
        }
        // The star sits halfway between the two figures, at the cat's starting height.
        var star = At(Make("Star"), 4, 6);
        star.tag = "Star";
        star.AddComponent<CircleCollider2D>().isTrigger = true;
        star.AddComponent<Star>();
        var death = At(Make("DeathZone"), 0, -20);
        var zone = death.AddComponent<BoxCollider2D>();
        // Centred at y = -20, the zone covers x from -100 to 100 and y from -22 to -18, below both
        // figures.
        zone.size = new Vector2(200, 4);
        zone.isTrigger = true;
        death.AddComponent<DeathZone>();

        var resize = camera.AddComponent<CameraResize>();
        resize.bg = Make("background", camera).transform;
        Set(resize, "player", cat.transform);
        Set(resize, "effect", landEffect);
        var follow = camera.AddComponent<CameraFollow>();
        follow.enabled = false;
        Set(follow, "player", cat.transform);

        var ui = Make("Canvas");
        var manager = Make("GameManager");
        var game = manager.AddComponent<GameManager>();
        // GameData shares the GameManager object.
        manager.AddComponent<GameData>();
        game.gamePanel = Make("gamePanel", ui);
        game.progress = Add<Slider>("progress", game.gamePanel);
        game.levelText = Add<Text>("levelText", game.gamePanel);
        game.guideText = Add<TMP_Text>("guideText", game.gamePanel);
        Set(game, "buttonMagnet", Make("buttonMagnet", game.gamePanel, false));
        // Arguments run left to right, so the assignment to starGame happens before
        // game.starGame.gameObject is read.
        Stars(game.starGame = Add<StarDisplay>("starGame", game.gamePanel), game.starGame.gameObject);
        game.wonPanel = Make("wonPanel", ui, false);
        game.winMessageText = Add<Text>("winMessage", game.wonPanel);
        game.scoreText1 = Add<Text>("score", game.wonPanel);
        game.bestScoreText1 = Add<Text>("bestScore", game.wonPanel);
        Stars(game.starBar = Add<StarDisplay>("starBar", game.wonPanel), game.starBar.gameObject);
        game.retryButton = Make("retryButton", game.wonPanel);
        game.loseAdsPanel = Make("loseAdsPanel", ui, false);
        Make("ReplayButton", game.loseAdsPanel, false);
        game.losePanel = Make("losePanel", ui, false);
        // The lose panel uses TMP_Text for its scores, while the won panel uses Text.
        game.scoreText2 = Add<TMP_Text>("score", game.losePanel);
        game.bestScoreText2 = Add<TMP_Text>("bestScore", game.losePanel);
        // levelsButton sits directly under Canvas, outside every panel.
        game.levelsButton = Make("levelsButton", ui);
        Make("Image", game.levelsButton, false);
    }

    static void TestDrow()
    {
        Common(16);
        var image = Make("Image");
        // Program's show command counts this 100 by 100 texture's transparent pixels.
        image.AddComponent<Image>().sprite = new Sprite(new Texture2D(100, 100));
        var draw = image.AddComponent<TestDrow>();
        draw.textureOrigin = At(Make("origin", image), -5, -5).transform;
        // The parent stays at the origin, so these world positions are also local ones: a square
        // from (-5, -5) to (5, 5).
        draw.textureUPEnd = At(Make("end", image), 5, 5).transform;
    }
}
