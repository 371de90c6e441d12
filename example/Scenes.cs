// The host's part: the Menu, Game and Shop scenes laid out from the game's own components, as the
// Unity editor would hold them. Art is blank: a sprite is a name. Sizes are in world units; the
// camera shows 5.625 x 10 of them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays out the three scenes that Engine.Load can build. Every object made here with new GameObject
/// starts as a scene root; only those passed to Engine.Prefab are taken out again, as templates
/// that are never started, updated or shown.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Must run before the first Engine.Load, which looks the builder up in Engine.scenes by name;
    /// these keys are the names that Program's first argument and SceneManager.LoadScene give.
    /// </summary>
    public static void Register()
    {
        Engine.scenes["Menu"] = Menu;
        Engine.scenes["Game"] = Game;
        Engine.scenes["Shop"] = Shop;
    }

    /// <summary>
    /// The new object first joins Engine.roots, then SetParent with false moves it under the parent
    /// unchanged, so x and y are in the parent's units: a torso child at 2.2, in a figure scaled
    /// 0.15, sits 0.33 from the torso in world units.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// A label made inactive stays out of Engine.Scene, and so out of Start, Update and the show
    /// listing, until something activates it.
    /// </summary>
    static GameObject Label(string name, Transform parent, string text, bool active = true)
    {
        GameObject g = Obj(name, parent);
        g.Add(new Text { text = text });
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Label with no parent makes a root, which Prefab then removes, so the effect is a template;
    /// its SpecialText comes along on every Instantiate copy.
    /// </summary>
    static GameObject Effect(string name, string text)
    {
        GameObject g = Engine.Prefab(Label(name, null, text));
        g.Add(new SpecialText());
        return g;
    }

    /// <summary>The camera, the blade with its 24 trails, and returns the blade.</summary>
    static GameObject Common()
    {
        // The Camera constructor sets Camera.main, so this is the camera Program.Describe uses;
        // its z of -10 plays no part in ScreenToWorldPoint's x and y.
        Obj("Main Camera").Add(new Camera()).transform.localPosition = new Vector3(0, 0, -10);
        GameObject blade = Obj("Blade");
        blade.Add(new Rigidbody2D { bodyType = RigidbodyType2D.Kinematic });
        blade.Add(new CircleCollider2D { radius = 0.03f, isTrigger = true, enabled = false });
        // Range(1, 24) yields 1 to 24, giving Trail1 to Trail24, each pulled out of the scene as a
        // prefab and given a sprite of its own name.
        GameObject[] trails = Enumerable.Range(1, 24).Select(i => Engine.Prefab(Obj("Trail" + i))).ToArray();
        foreach (GameObject trail in trails) trail.Add(new Image { sprite = new Sprite(trail.name) });
        blade.Add(new Blade { trails = trails, minCuttingVelocity = 1.8f });
        return blade;
    }

    /// <summary>A full-screen overlay, hidden until the fade starts.</summary>
    static Fade AddFade(GameObject owner)
    {
        // The overlay is a hidden root that Fade.Update shows only while the alpha is above 0; Add
        // returns the Fade, so callers get it back.
        GameObject overlay = Obj("Overlay");
        overlay.Add(new Image { sprite = new Sprite("black") });
        overlay.SetActive(false);
        return owner.Add(new Fade { overlay = overlay });
    }

    /// <summary>
    /// A figure: a torso holding five cuttable parts on hinges, in the figure's own units.
    /// </summary>
    static GameObject Figure(string name, float x, float y, float scale, RigidbodyType2D torsoBody,
        RigidbodyType2D partBody, Action<RagdollLimb> setPart)
    {
        GameObject root = Obj(name, null, x, y);
        root.transform.localScale = new Vector3(scale, scale, scale);
        GameObject torso = Obj("Torso", root.transform);
        torso.Add(new Rigidbody2D { bodyType = torsoBody, mass = 6 });
        torso.Add(new BoxCollider2D { size = new Vector2(3, 4) });
        root.Add(new Ragdoll { torsoObject = torso, cutAudio = torso.Add(new AudioSource()),
            head = true, torso = true, leftArm = true, rightArm = true, leftLeg = true, rightLeg = true });
        GameObject burst = Engine.Prefab(Obj("BloodBurst")), trail = Engine.Prefab(Obj("BloodTrail"));
        // Each entry is a part name and its offset from the torso; the index picks the collider
        // and limb flag below: 0 head, 1 and 2 arms, 3 and 4 legs.
        var parts = new[] { ("Head", 0f, 3.2f), ("LeftArm", -2.2f, 0.3f), ("RightArm", 2.2f, 0.3f), ("LeftLeg", -1f, -4f), ("RightLeg", 1f, -4f) };
        for (int i = 0; i < parts.Length; i++)
        {
            var (part, px, py) = parts[i];
            GameObject limb = Obj(part, torso.transform, px, py);
            limb.Add(new Rigidbody2D { bodyType = partBody, mass = 2 });
            limb.Add(new HingeJoint2D());
            if (i == 0) limb.Add(new CircleCollider2D { radius = 1.2f, isTrigger = true });
            else limb.Add(new BoxCollider2D { size = i < 3 ? new Vector2(1, 3.5f) : new Vector2(1.2f, 4), isTrigger = true });
            // The Joint child sits at minus half the limb's offset, halfway back to the torso: for
            // the head at (0, 3.2) it is at (0, -1.6) in the limb, (0, 1.6) in the torso. setPart
            // lets each scene add its own limb fields.
            setPart(limb.Add(new RagdollLimb { RagdollBody = root, torsoJoint = torso, currentJoint = Obj("Joint", limb.transform, -px / 2, -py / 2),
                bloodBurst = burst, bloodTrail = trail, head = i == 0, leftArm = i == 1, rightArm = i == 2, leftLeg = i == 3, rightLeg = i == 4 }));
        }
        return root;
    }

    static void Menu()
    {
        Common();
        GameObject menu = Obj("Menu");
        GameObject tutorial = Engine.Prefab(Obj("HandTutorial"));
        GameObject hand = Obj("Hand", tutorial.transform);
        hand.Add(new Image { sprite = new Sprite("hand") });
        hand.Add(new Hand());
        menu.Add(new Menu { handTutorial = tutorial });
        AddFade(menu);
        GameObject audio = Obj("Audio");
        audio.Add(new Image());
        audio.Add(new Audio { audioOn = new Sprite("audioOn"), audioOff = new Sprite("audioOff") });
        foreach (var (scene, x) in new[] { ("Game", -1.3f), ("Shop", 1.3f) })
        {
            // foreach gives each pass its own scene variable, so the Play figure's limbs load Game
            // and the Shop figure's load Shop.
            GameObject button = Figure(scene == "Game" ? "PlayRagdoll" : "ShopRagdoll", x, -0.5f, 0.15f, RigidbodyType2D.Kinematic, RigidbodyType2D.Dynamic,
                part => { part.menuButton = true; part.loadScene = scene; part.manager = menu; });
            button.GetComponent<Ragdoll>().isThisAButton = true;
            Label("Label", button.transform, scene == "Game" ? "Play" : "Shop");
        }
    }

    static void Shop()
    {
        GameObject blade = Common();
        // Both are roots: Warning starts hidden, and RewardPrompt is hidden only after its
        // PromptText child is made, so the child stays active under a hidden parent.
        GameObject warning = Label("Warning", null, "", false), prompt = Obj("RewardPrompt");
        Text promptText = Label("PromptText", prompt.transform, "Watch a video\nto unlock?").GetComponent<Text>();
        prompt.SetActive(false);
        Obj("Shop").Add(new Shop { active = new Sprite("active"), unlocked = new Sprite("unlocked"), locked = new Sprite("locked"),
            blade = blade, warningText = warning, rewardAd = prompt, rewardAdText = promptText });
        // Twenty-four buttons, one per trail, each a root with a sprite-less Image and an empty
        // Number label; nothing here links them to the Shop component.
        for (int i = 1; i <= 24; i++)
        {
            GameObject button = Obj("TrailButton" + i);
            button.Add(new Image());
            Label("Number", button.transform, "");
        }
        AddFade(Obj("Game Manager"));
        GameObject back = Figure("BackRagdoll", 0, -3.5f, 0.12f, RigidbodyType2D.Kinematic, RigidbodyType2D.Kinematic,
            part => { part.shopButton = true; part.loadScene = "Menu"; });
        back.GetComponent<Ragdoll>().isThisAButton = true;
        Label("Label", back.transform, "Back");
    }

    static void Game()
    {
        Common();
        Transform ui = Obj("UI").transform;
        GameObject panel = Obj("SecondChance", ui);
        Text offer = Label("Offer", panel.transform, "Watch a short\nvideo for a second\nchance ?").GetComponent<Text>();
        panel.SetActive(false);
        GameObject lifeIcon = Engine.Prefab(Obj("Life")), heart = Engine.Prefab(Obj("Heart"));
        lifeIcon.Add(new Image { sprite = new Sprite("life") });
        heart.Add(new Image { sprite = new Sprite("heart") });
        heart.Add(new Rigidbody2D { mass = 1 });
        heart.Add(new CircleCollider2D { radius = 0.2f });
        heart.Add(new ExtraLife());
        GameObject points = Engine.Prefab(Label("Points", null, ""));

        // Laid out as a full-size root, then made a template and passed as ragdollPrefab; setPart
        // adds nothing here.
        GameObject ragdoll = Figure("Ragdoll", 0, 0, 1, RigidbodyType2D.Dynamic, RigidbodyType2D.Dynamic, part => { });
        Engine.Prefab(ragdoll);
        Transform torso = ragdoll.transform.Find("Torso");
        // The corners box the figure in torso units: the head circle reaches 3.2 + 1.2 = 4.4,
        // under 4.5; a leg box centred at -4 with height 4 reaches -6; arms at 2.2 with width 1
        // reach 2.7, inside 3.
        torso.gameObject.Add(new OnScreenDetection { topLeft = Obj("TopLeft", torso, -3, 4.5f).transform, topRight = Obj("TopRight", torso, 3, 4.5f).transform,
            bottomLeft = Obj("BottomLeft", torso, -3, -6).transform, bottomRight = Obj("BottomRight", torso, 3, -6).transform });

        GameObject manager = Obj("Game Manager");
        // Spawn points lie off screen: the camera shows y from -5 to 5 and x from -2.8125 to
        // 2.8125 (5 × 720 / 1280), so y ±6.5 and x ±3.3 fall just outside.
        manager.Add(new Game
        {
            fade = AddFade(manager),
            scoreText = Label("Score", ui, "Score: 0").GetComponent<Text>(),
            highScore = Label("Best", ui, "").GetComponent<Text>(),
            livesIcon = lifeIcon,
            livesContainer = Obj("Lives", ui).transform,
            UI = ui,
            secondChanceUI = panel,
            secondChanceText = offer,
            pointsObject = points,
            destructionEffect = Effect("Destruction", "Destruction"),
            headshotEffect = Effect("Headshot", "HEADSHOT"),
            sliceDiceEffect = Effect("SliceDice", "SLICE & DICE"),
            comboEffect = Effect("Combo", "COMBO"),
            loseLifeEffect = Effect("LoseLife", "Life lost"),
            gainLifeEffect = Effect("GainLife", "Extra life!"),
            gameOverButtons = new[] { Label("FinalScore", ui, "", false), Label("RetryButton", ui, "Retry", false), Label("MenuButton", ui, "Menu", false) },
            ragdollPrefab = ragdoll,
            waveOneTwoThreeSpawnPoints = new[] { -2f, -1, 0, 1, 2 }.Select(x => Obj("SpawnBelow", null, x, -6.5f).transform).ToArray(),
            waveFourSpawnPoints = new[] { -1.5f, 0, 1.5f }.Select(x => Obj("SpawnAbove", null, x, 6.5f).transform).ToArray(),
            waveFiveSpawnLeftPoints = new[] { Spawn("SpawnLeft", -3.3f, -20) },
            waveFiveSpawnRightPoints = new[] { Spawn("SpawnRight", 3.3f, 20) },
            extraLifePrefab = heart,
        });
    }

    /// <summary>
    /// On a root the rotation setter keeps only the z turn, so up becomes (-sin turn, cos turn):
    /// about (0.34, 0.94) for -20 at the left edge and (-0.34, 0.94) for 20 at the right, both
    /// tilted inward.
    /// </summary>
    static Transform Spawn(string name, float x, float turn)
    {
        Transform t = Obj(name, null, x, -6).transform;
        t.rotation = Quaternion.Euler(0, 0, turn);
        return t;
    }
}
