// The start: plays Unity's part. It builds the scenes and prefabs that the editor would hold, wires each button to
// the handler the scene would give it, and turns typed lines from standard input into touches, keys and clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// An on-screen button and what its OnClick calls.
public class Button : Component
{
    /// <summary>
    /// Click calls this with no arguments. SoundButton leaves it null until its mute child exists.
    /// Click runs it inside a try, so a null or failing handler is written to standard error and
    /// the command loop goes on.
    /// </summary>
    public Action onClick;
}

/// <summary>
/// Play fills the static fields, and the scene builders that Host calls later read them. So each
/// Play must finish building them before its first Step loads a scene.
/// </summary>
public static class Program
{
    /// <summary>
    /// The 60 level prefabs, rebuilt on every Play. Host.Reset has just set the scene to -1, so
    /// Register leaves them out of the scene and they never run. Menu names its level buttons after
    /// them, and each section scene takes a slice of 15.
    /// </summary>
    static readonly List<GameObject> levels = new List<GameObject>();
    /// <summary>
    /// One asset shared as damagedText by every level's resetter, planks and monkeys.
    /// </summary>
    static GameObject scoreText;
    /// <summary>
    /// One clip fills every sound slot.
    /// </summary>
    static AudioClip sound;

    public static void Main() => Play(Console.In);

    /// <summary>
    /// The scenes are registered in build order: index 0 is Intro, 1 is Menu, and 2 to 5 are
    /// Section1 to Section4. LoadScene(0) followed by one Step lets Host build, wake and start the
    /// intro before the first typed line is read.
    /// </summary>
    public static void Play(TextReader input)
    {
        // Must come first. Without it, scene would still hold the last Play's index, so the
        // prefabs below would join the running scene as live objects.
        Host.Reset();
        sound = new AudioClip();
        scoreText = Obj("Score Text");
        scoreText.AddComponent<Text>();
        scoreText.AddComponent<Animation>();
        // Play can run more than once; without this the list would grow to 120, 180 and so on.
        levels.Clear();
        for (int n = 0; n < 60; n++) levels.Add(Level(n));
        Host.AddScene("Intro", Intro);
        Host.AddScene("Menu", Menu);
        for (int s = 0; s < 4; s++)
        {
            // A copy per pass, because the lambda would otherwise capture the shared loop
            // variable. All four scenes would then see s == 4, and GetRange(60, 15) would throw.
            int section = s;
            Host.AddScene("Section" + (s + 1), () => Section(section));
        }
        SceneManager.LoadScene(0);
        Host.Step();
        // quit is checked before each read, so no line after the one that quits is taken.
        for (string line; !Host.quit && (line = input.ReadLine()) != null;)
        {
            // A bad number gives FormatException and a missing one gives IndexOutOfRangeException
            // from numbers[i]. Both print "? line" and reading goes on; any other exception ends
            // Play.
            try { Do(line.Trim()); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("? " + line); }
        }
    }

    // One typed command: see the README.
    public static void Do(string line)
    {
        // At most two parts, so a name with spaces stays whole: "click Main Menu" gives "click"
        // and "Main Menu".
        string[] words = line.Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        // Only the numeric commands use this. Repeated spaces are dropped, so "move 3  4" still
        // gives two numbers.
        string[] numbers = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture, so "1.5" parses the same in every locale.
        float F(int i) => float.Parse(numbers[i], CultureInfo.InvariantCulture);
        // Cases that break fall through to one Host.Step, so their input lasts one frame. The
        // cases that return either step on their own or not at all.
        switch (words[0])
        {
            case "click": Click(arg); break;
            // The following Step sees mouseHeld without wasHeld, so MouseMessages picks the
            // collider under the new position and sends OnMouseDown.
            case "press": Host.mouseHeld = true; goto case "move";
            // x and y are world coordinates, turned into a screen point through the main camera.
            // While the mouse is held, the next Step sends OnMouseDrag to the pressed target.
            case "move": Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(F(0), F(1))); break;
            case "release": Host.mouseHeld = false; break;
            // Two Steps, so the target gets OnMouseDown in one frame and OnMouseUp in the next.
            case "tap": Do("press " + arg); Do("release"); return;
            // One finger moving by d: "swipe 50" puts it at (450, 240) with delta (50, 0). Host
            // clears touches after the Step, so it lasts one frame.
            case "swipe": Input.touches = new[] { Finger(400 + F(0), F(0)) }; break;
            // Two fingers moving apart by d/2 each: "pinch 100" gives x 250 and 550 with deltas
            // -50 and +50. A negative d draws them together.
            case "pinch": Input.touches = new[] { Finger(300 - F(0) / 2, -F(0) / 2), Finger(500 + F(0) / 2, F(0) / 2) }; break;
            // Any other key, or "key" alone, falls to default and prints "?".
            case "key" when arg == "escape": Input.keyDown = KeyCode.Escape; break;
            // Host.Run steps round(s / 0.02) frames, so "wait 1" is 50 frames; it stops early on
            // quit.
            case "wait": Host.Run(F(0)); return;
            // Prints without stepping, so looking does not move game time.
            case "look": Look(); return;
            case "": return;
            default: Console.WriteLine("? " + line); return;
        }
        Host.Step();
    }

    /// <summary>
    /// Every finger is a Moved touch on the row y = 240.
    /// </summary>
    static Touch Finger(float x, float dx) => new Touch { phase = TouchPhase.Moved, position = new Vector2(x, 240), deltaPosition = new Vector2(dx, 0) };

    // A click reaches a button only while it is shown and its lock, if it has one, is hidden.
    static void Click(string name)
    {
        // Find returns the first object with this name that is active in the hierarchy. The menu's
        // three "Back" buttons sit under panels that start hidden, so only the open panel's one is
        // found.
        GameObject g = GameObject.Find(name);
        // Only direct children are searched. Level buttons and section buttons each have one child
        // named "Lock".
        Transform lockMark = g ? Enumerable.Range(0, g.transform.childCount).Select(g.transform.GetChild).FirstOrDefault(t => t.name == "Lock") : null;
        // activeSelf reads the lock's own flag, so the button stays refused even while its parent
        // panel is hidden. Hiding the lock is what opens the button.
        if (!g || !g.GetComponent<Button>() || lockMark && lockMark.gameObject.activeSelf) Console.WriteLine("no button " + name);
        else try { g.GetComponent<Button>().onClick(); }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }

    static void Look()
    {
        // Game time with two decimals, read as frames times 0.02 s.
        Console.WriteLine(FormattableString.Invariant($"-- {SceneManager.GetActiveScene().name} at {Host.time:0.00} s"));
        // Only roots are passed in, and Print walks down from them in child order.
        foreach (GameObject g in Host.objects.Where(g => g.transform.parent is null).ToList()) Print(g.transform, "");
    }

    static void Print(Transform t, string indent)
    {
        // An inactive object hides its whole subtree, even children whose own flag is on.
        if (!t.gameObject.activeSelf) return;
        Text text = t.GetComponent<Text>();
        SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
        // A sample line: Score (0.0, 0.0) "1500". The position is world-space with one decimal. A
        // sprite name appears in brackets, and "(gone)" marks a disabled renderer.
        Console.WriteLine(indent + t.name + " " + (Vector2)t.position + (text ? " \"" + text.text + "\"" : "")
            + (sprite && sprite.sprite ? " [" + sprite.sprite.name + "]" : "") + (sprite && !sprite.enabled ? " (gone)" : ""));
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), indent + "  ");
    }

    /// <summary>
    /// The parent is set while the new object still sits at the origin, so x and y end up relative
    /// to the parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        g.transform.localPosition = new Vector3(x, y);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// active is passed through to Obj, so a button can start hidden; onClick may be null here.
    /// </summary>
    static GameObject Btn(string name, GameObject parent, Action onClick, bool active = true)
    {
        GameObject g = Obj(name, parent, 0, 0, active);
        g.AddComponent<Button>().onClick = onClick;
        return g;
    }

    /// <summary>
    /// Makes a child object with a Text and returns the Text, not the object.
    /// </summary>
    static Text Label(string name, GameObject parent) => Obj(name, parent).AddComponent<Text>();

    // A sound button whose child 0 is the mute mark.
    static void SoundButton(GameObject parent, Action<GameObject> settings)
    {
        // Made with no handler, so the mute object can be created first and captured below.
        GameObject button = Btn("Sound", parent, null);
        // Being the first child, the mute mark is child 0; it starts hidden.
        GameObject mute = Obj("Mute", button, active: false);
        button.GetComponent<Button>().onClick = () => settings(mute);
    }

    static GameObject MainCamera(float x)
    {
        GameObject g = Obj("Main Camera", null, x);
        // Obj only set (x, 0). This moves the camera to z -10, in front of the z 0 world.
        g.transform.position = new Vector3(x, 0, -10);
        // In Unity, Camera.main finds the camera by this tag; move and Pick both go through
        // Camera.main.
        g.tag = "MainCamera";
        g.AddComponent<Camera>().fieldOfView = 90;
        g.AddComponent<AudioSource>();
        return g;
    }

    static void Intro()
    {
        GameObject cam = MainCamera(0);
        var ui = cam.AddComponent<UIManager>();
        Obj("CompanyLogoPanel");
        // The AudioSource is looked up when Skip is clicked, not when the scene is built.
        Btn("Skip", null, () => ui.SkipTheStory(cam.GetComponent<AudioSource>()));
    }

    static void Menu()
    {
        GameObject cam = MainCamera(0);
        var ui = cam.AddComponent<UIManager>();
        cam.AddComponent<BannerReklam>().adUnitId = "menu-banner";
        cam.AddComponent<InstertitialReklam>().adUnitId = "menu-interstitial";
        // These lists are filled per section in the loop below, so index s in each list belongs to
        // section s + 1.
        ui.backgroundList = new List<GameObject>();
        ui.backgroundUIElementList = new List<GameObject>();
        ui.selectedLockList = new List<GameObject>();
        GameObject canvas = Obj("Canvas");
        ui.gamePanel = Obj("Game Panel", canvas);
        // Every panel but Game Panel starts hidden, so Find can at first reach only Game Panel's
        // buttons.
        ui.sectionPanel = Obj("Section Panel", canvas, active: false);
        ui.levelPanel = Obj("Level Panel", canvas, active: false);
        ui.informationPanel = Obj("Information Panel", canvas, active: false);
        ui.QuitPanel = Obj("Quit Panel", canvas, active: false);
        Btn("Play", ui.gamePanel, () => ui.OpenSectionPanel(ui.gamePanel));
        Btn("Information", ui.gamePanel, () => ui.OpenInformationPanel(ui.gamePanel));
        Btn("Facebook", ui.gamePanel, ui.FbFunction);
        Btn("Twitter", ui.gamePanel, ui.TwtFunction);
        SoundButton(ui.gamePanel, ui.MusicSettings);
        Btn("Quit", ui.gamePanel, ui.OpenOrCloseQuitPanel);
        Btn("Yes", ui.QuitPanel, ui.QuitGame);
        Btn("No", ui.QuitPanel, ui.OpenOrCloseQuitPanel);
        Btn("Back", ui.informationPanel, () => ui.BackGamePanel(ui.informationPanel));
        Btn("Back", ui.sectionPanel, () => ui.BackGamePanel(ui.sectionPanel));
        Btn("Back", ui.levelPanel, () => ui.OpenSectionPanel(ui.levelPanel));
        for (int s = 0; s < 4; s++)
        {
            int section = s;
            ui.backgroundList.Add(Obj("Background" + (s + 1), active: false));
            // The section button's Lock goes into selectedLockList[s]. Click refuses the button
            // while that lock is shown.
            ui.selectedLockList.Add(Obj("Lock", Btn("Section " + (s + 1), ui.sectionPanel, () => ui.OpenLevelPanel(section))));
            // Each group is named as its section's scene, and each button as its level prefab.
            GameObject group = Obj("Section" + (s + 1), ui.levelPanel, active: false);
            ui.backgroundUIElementList.Add(group);
            for (int i = 0; i < 15; i++)
            {
                int level = i;
                // Button names match levels 15s+1 to 15s+15, while the handler gets the index
                // within the section. For s = 1 and i = 3 the button is "Level19" and the call is
                // PlayLevel(3).
                GameObject button = Btn(levels[s * 15 + i].name, group, () => ui.PlayLevel(level));
                // Children in order: Open, then three Stars, all hidden, then Lock, which is
                // shown. The level stays refused until something hides its lock.
                Obj("Open", button, active: false);
                for (int j = 1; j <= 3; j++) Obj("Star", button, active: false);
                Obj("Lock", button);
            }
        }
    }

    static void Section(int s)
    {
        // The camera starts at x 25, the same x as farRight below; farLeft sits at 0.
        GameObject cam = MainCamera(25);
        var gm = cam.AddComponent<GameManager>();
        var follow = cam.AddComponent<ProjectileFollow>();
        cam.AddComponent<InstertitialReklam>().adUnitId = "level-interstitial";
        // Section s gets prefabs 15s to 15s+14: Section3 (s = 2) gets Level31 to Level45.
        gm.lvlList = levels.GetRange(s * 15, 15);
        gm.soundList = new[] { sound, sound };
        follow.farLeft = Obj("farLeft").transform;
        follow.farRight = Obj("farRight", null, 25).transform;

        GameObject canvas = Obj("Canvas");
        gm.gamePanel = Obj("Game Panel", canvas);
        Btn("Pause", gm.gamePanel, gm.OpenPausedPanel);
        Label("Score", gm.gamePanel);

        // Each panel's child 0 starts above its resting height and slides in.
        gm.pausedPanel = Obj("Paused Panel", canvas, active: false);
        GameObject menu = Obj("Paused Menu", gm.pausedPanel, 0, 290);
        Btn("Continue", menu, gm.ContinueGame);
        Btn("Replay", menu, gm.ReplayFunction);
        Btn("Main Menu", menu, gm.GoMainMenu);
        SoundButton(menu, gm.SoundSettings);
        Btn("Quit", menu, gm.OpenQuitPanel);
        Label("Level", menu);
        // The adverts strip starts 395 below the panel, while child 0 (the menu) starts 290 above
        // it.
        GameObject adverts = Obj("Adverts Panel", gm.pausedPanel, 0, -395);
        Btn("Game 1", adverts, gm.Description1);
        Btn("Page", adverts, gm.Description2);
        Btn("Game 2", adverts, gm.Description3);

        gm.nextLevelPanel = Obj("Next Level Panel", canvas, active: false);
        GameObject board = Obj("Board", gm.nextLevelPanel, 0, 400);
        Obj("Title", board);
        Label("Level Score", board).gameObject.AddComponent<AudioSource>();
        Label("Level High Score", board).gameObject.AddComponent<Animation>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject star = Obj("Star" + i, board);
            star.AddComponent<Animation>();
            star.AddComponent<AudioSource>();
        }
        Obj("Medal", board, active: false);
        Btn("Replay", board, gm.ReplayFunction);
        Btn("Main Menu", board, gm.GoMainMenu);
        // Next starts hidden, as do Replay and Main Menu on the game-over board.
        Btn("Next", board, gm.PlayNextLevelFunction, false);

        gm.gameOverPanel = Obj("Game Over Panel", canvas, active: false);
        gm.gameOverPanel.AddComponent<AudioSource>();
        GameObject over = Obj("Board", gm.gameOverPanel, 0, 400);
        Obj("Title", over);
        Btn("Replay", over, gm.ReplayFunction, false);
        Btn("Main Menu", over, gm.GoMainMenu, false);
        for (int i = 3; i <= 5; i++) Obj("Part" + i, over, active: false);

        gm.quitPanel = Obj("Quit Panel", canvas, active: false);
        Btn("Yes", gm.quitPanel, gm.QuitGame);
        Btn("No", gm.quitPanel, gm.CloseQuitPanel);
    }

    // Level n of 60: more towers, monkeys and rocks as a section goes on; of every five levels, the last three have a
    // bomb box and the last two a grenade as their last rock.
    static GameObject Level(int n)
    {
        // Integer maths, read as (n % 15) / 5: levels 1 to 5 of a section have 1 tower, 6 to 10
        // have 2, and 11 to 15 have 3. For n = 22, 7 / 5 = 1, so towers = 2 and rocks = 4.
        int towers = 1 + n % 15 / 5, rocks = towers + 2;
        GameObject root = Obj("Level" + (n + 1));

        GameObject boundary = Obj("Boundary", root);
        boundary.transform.localPosition = new Vector3(12.5f, 0, -1);
        var resetter = boundary.AddComponent<Resetter>();
        var view = boundary.AddComponent<BoxCollider2D>();
        view.isTrigger = true;
        view.size = new Vector2(80, 40);
        view.enabled = false;
        boundary.AddComponent<AudioSource>();
        // One tower gives 13000, three give 29000. levelMonkeyNumber equals towers because each
        // tower holds one monkey.
        resetter.taskScore = towers * 8000 + 5000;
        resetter.levelMonkeyNumber = (short)towers;
        resetter.damagedText = scoreText;

        GameObject catapult = Obj("Catapult", root, -8, 0);
        catapult.AddComponent<Rigidbody2D>().isKinematic = true;
        var front = Obj("Band Front", catapult, 0.2f, 0.3f).AddComponent<LineRenderer>();
        var back = Obj("Band Back", catapult, -0.2f, 0.3f).AddComponent<LineRenderer>();
        for (int i = 0; i < rocks; i++)
        {
            // Local to the catapult at x -8, the rocks line up at world x -10, -11.2, -12.4 and so
            // on, at y -3.
            GameObject rock = Obj("Rock", catapult, -2 - 1.2f * i, -3);
            rock.tag = "Damager";
            var body = rock.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            rock.AddComponent<CircleCollider2D>();
            var spring = rock.AddComponent<SpringJoint2D>();
            spring.connectedBody = catapult.GetComponent<Rigidbody2D>();
            spring.distance = 0.005f;
            rock.AddComponent<TrailRenderer>().enabled = false;
            var drag = rock.AddComponent<ProjectileDragging>();
            drag.catapultLineFront = front;
            drag.catapultLineBack = back;
            // Only rock 0 can be dragged at first.
            drag.enabled = i == 0;
            // n % 5 is 3 or 4 on the last two of every five levels. For n = 22, n % 5 is 2, so the
            // level gets a bomb box but no grenade.
            if (i == rocks - 1 && n % 5 >= 3)
            {
                rock.name = "Grenade";
                rock.AddComponent<SpriteRenderer>();
                var explode = rock.AddComponent<HT_Explode>();
                explode.radius = 5;
                explode.childList = new[] { Obj("Fuse", rock, active: false), Obj("Fuse", rock, active: false), Obj("Halo", rock, active: false) };
            }
            // projectiles keeps the rocks in the order they were made, and rock 0 is the first in
            // play.
            resetter.projectiles.Add(body);
        }
        resetter.projectile = resetter.projectiles[0];

        // The ground's centre is at y -4.5 and it is 2 high, so its top is at -3.5.
        Obj("Ground", root, 50, -4.5f).AddComponent<BoxCollider2D>().size = new Vector2(200, 2);
        for (int t = 0; t < towers; t++)
        {
            // Towers stand at x 18, 23 and 28. Posts 2 high centred at -2.5 span -3.5 to -1.5, so
            // they stand on the ground. The 0.4 beam spans -1.5 to -1.1, where the 0.8 monkey
            // centred at -0.7 rests.
            float x = 18 + 5 * t;
            Plank(root, x - 1, -2.5f, 0.4f, 2);
            Plank(root, x + 1, -2.5f, 0.4f, 2);
            Plank(root, x, -1.3f, 2.8f, 0.4f);
            GameObject monkey = Body("Monkey", root, x, -0.7f, 0.8f);
            var enemy = monkey.AddComponent<EnemyManager>();
            enemy.resetter = resetter;
            enemy.prize = 2000;
            enemy.damageImpactSpeedSqr = 25;
            enemy.damagedText = scoreText;
            Obj("Face", monkey);
        }
        if (n % 5 >= 2)
        {
            // The box is 0.8 high and centred at -3.1, so it sits on the ground top at -3.5.
            GameObject box = Body("Bomb Box", root, 14, -3.1f, 0.8f);
            var bomb = box.AddComponent<Bomb>();
            bomb.radius = 5;
            bomb.explosion = Obj("Explosion", box, active: false);
        }
        return root;
    }

    static void Plank(GameObject root, float x, float y, float width, float height)
    {
        GameObject plank = Body("Plank", root, x, y, width, height);
        plank.tag = "Planks";
        plank.GetComponent<Rigidbody2D>().mass = 5;
        var manager = plank.AddComponent<PlankManager>();
        manager.health = 100;
        manager.damageImpactSpeedSqr = 20;
        manager.prize = 500;
        // Each plank gets its own Sprite object; only the name tells them apart in look's output.
        manager.damagedSprite = new Sprite { name = "Damaged" };
        manager.damagedText = scoreText;
        manager.soundList = new[] { sound, sound, sound };
    }

    static GameObject Body(string name, GameObject root, float x, float y, float width, float height = 0)
    {
        GameObject g = Obj(name, root, x, y);
        g.AddComponent<Rigidbody2D>();
        // A height of 0 makes a square of side width, as monkeys and the bomb box use.
        g.AddComponent<BoxCollider2D>().size = new Vector2(width, height > 0 ? height : width);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<AudioSource>();
        g.AddComponent<ParticleSystem>();
        return g;
    }
}
