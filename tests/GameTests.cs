/*
 * Drives the game end to end: each test resets the static engine through Host.Reset, removes the
 * prefs file and redirects the console, then sends command lines (click, press, move, release,
 * wait, swipe, pinch, key) through Program.Play, which takes a whole script, or Program.Do, which
 * takes one line. Assertions then read the live scene through GameObject.Find, PlayerPrefs values
 * and the captured console output. Hit skips the physics and calls a component's non-public
 * OnCollisionEnter2D by reflection, so damage can be probed at exact speeds. Because Host, Input
 * and PlayerPrefs are static, xUnit builds a fresh instance per test and parallel runs are
 * switched off.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scenes through typed input, from a fresh PlayerPrefs file.
public class GameTests
{
    /// <summary>
    /// Pull targets for Shoot, which always presses at (-8.5, 0) first; the tests rely on Shot
    /// knocking out level 1's monkey and on three Short shots leaving the level unwon.
    /// </summary>
    const string Shot = "move -11 -1.5", Short = "move -9.5 -0.5", Over = "move -11 -2";
    /// <summary>
    /// OpenURL writes through Console, so redirecting Console into this writer lets the link and ad
    /// tests read back what was printed.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // The reset comes first so that no scene or object from the previous test survives;
        // File.Delete does not throw when the file is already absent.
        Host.Reset();
        File.Delete("PlayerPrefs.txt");
        Console.SetOut(output);
    }

    static void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Do(line);
    }

    static void Play(params string[] lines) => Program.Play(new StringReader(string.Join("\n", lines)));

    // From the menu into level n of section s, with the camera back at the catapult and the rock ready.
    static void StartLevel(int n, int s = 1) => Play("click Skip", "click Play", "click Section " + s, "click Level" + n, "wait 4");

    /// <summary>
    /// The wait, 8 seconds unless given, lets the flight and its collisions settle before the test
    /// asserts.
    /// </summary>
    static void Shoot(string pull, float wait = 8) => Do("press -8.5 0", pull, "release", "wait " + wait);

    static GameObject Find(string name) => GameObject.Find(name);
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static GameManager Manager => Camera.main.GetComponent<GameManager>();
    /// <summary>
    /// The Resetter on Boundary holds the current projectile and the count of monkeys still up.
    /// </summary>
    static Resetter Boundary => Find("Boundary").GetComponent<Resetter>();
    /// <summary>
    /// Only active objects count, in Host.objects order, so index 0 and 1 of the rocks are the
    /// first and second to be fired.
    /// </summary>
    static GameObject[] All(string name) => Host.objects.Where(g => g.name == name && g.activeInHierarchy).ToArray();
    /// <summary>
    /// A broken plank or target stays in the scene with its sprite switched off, so breakage is
    /// judged by the renderer, not by Find.
    /// </summary>
    static bool Gone(GameObject g) => !g.GetComponent<SpriteRenderer>().enabled;

    /// <summary>
    /// GetMethod looks only at non-public instance methods, so a component without a private
    /// OnCollisionEnter2D makes Invoke throw; the speed goes into relativeVelocity.x alone.
    /// </summary>
    static void Hit(Component target, GameObject other, float speed) =>
        target.GetType().GetMethod("OnCollisionEnter2D", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { new Collision2D
        {
            relativeVelocity = new Vector2(speed, 0), collider = other.GetComponent<Collider2D>(), rigidbody = other.GetComponent<Rigidbody2D>(),
            transform = other.transform, gameObject = other
        } });

    [Fact]
    public void IntroShowsTheLogoThenScrollsTheStoryIntoTheMenu()
    {
        // The logo is still up at 1.9 seconds and gone by 2.1, and after 100 seconds the story has
        // reached the menu on its own.
        Play("wait 1.9");
        Assert.True(Find("CompanyLogoPanel"));
        Do("wait 0.2");
        Assert.Null(Find("CompanyLogoPanel"));
        Do("wait 100");
        Assert.Equal(1, Scene);
        Play("click Skip");
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void SoundIsSwitchedFromTheMenuAndThePausePanelAndKept()
    {
        // One click of Sound stores SoundGuard 0 and mutes; the second click, from the pause
        // panel, stores 1 and restores volume 1.
        Play("click Skip", "click Sound");
        Assert.Equal(0, PlayerPrefs.GetInt("SoundGuard"));
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Find("Mute"));
        Do("click Play", "click Section 1", "click Level1", "click Pause");
        Assert.True(Find("Mute"));
        Do("click Sound");
        Assert.Equal(1, PlayerPrefs.GetInt("SoundGuard"));
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void SoundGuardIsAppliedAtEachSceneStart()
    {
        // The pref is set before Play so the first scene reads it; volume is then forced to 1 by
        // hand to show that loading the menu mutes it again.
        PlayerPrefs.SetInt("SoundGuard", 0);
        Play("wait 0.1");
        Assert.Equal(0, AudioListener.volume);
        AudioListener.volume = 1;
        Do("click Skip");
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Find("Mute"));
    }

    [Fact]
    public void QuitPanelsOpenAndCloseAndYesQuits()
    {
        Play("click Skip", "key escape");
        Assert.True(Find("Quit Panel"));
        Do("key escape");
        Assert.Null(Find("Quit Panel"));
        Do("click Quit", "click Yes");
        Assert.True(Host.quit);
        StartLevel(1);
        Do("click Pause", "click Quit", "click No");
        Assert.Null(Find("Quit Panel"));
        Assert.False(Host.quit);
        Do("click Quit", "click Yes");
        Assert.True(Host.quit);
    }

    [Fact]
    public void LinksOpenTheirAddresses()
    {
        StartLevel(1);
        Do("click Pause", "click Game 1", "click Page", "click Game 2", "click Main Menu", "click Facebook", "click Twitter");
        // Only lines starting with "OpenURL " count, cut after its 8 characters and trimmed of the
        // newline, so the clicks must print exactly these five addresses in this order.
        Assert.Equal(new[] { "market://details?id=com.OZEKENTERTAINMENT.BBlow", "https://www.facebook.com/CalletiaEntertainment/",
            "market://details?id=com.OZEKENTERTAINMENT.Root", "https://www.facebook.com/pelrono/", "https://twitter.com/Calletia_Ent" },
            output.ToString().Split('\n').Where(l => l.StartsWith("OpenURL ")).Select(l => l.Substring(8).Trim()));
    }

    [Fact]
    public void InformationPanelAndBackToTheGamePanel()
    {
        Play("click Skip", "click Information");
        Assert.True(Find("Information Panel"));
        Assert.Null(Find("Game Panel"));
        Do("click Back");
        Assert.True(Find("Game Panel"));
        Assert.Null(Find("Information Panel"));
    }

    [Fact]
    public void SectionsStayLockedUntilUnlocked()
    {
        Play("click Skip", "click Play", "click Section 2");
        Assert.Null(Find("Level Panel"));
        PlayerPrefs.SetInt("OpenSelectedLock", 2);
        Play("click Skip", "click Play", "click Section 2");
        Assert.True(Find("Section2"));
    }

    [Fact]
    public void LevelSelectShowsUnlockedLevelsWithTheirStars()
    {
        PlayerPrefs.SetInt("Section1HighLevel", 3);
        PlayerPrefs.SetInt("Level1StarsNumber", 2);
        Play("click Skip", "click Play", "click Section 1");
        Transform level1 = Find("Level1").transform;
        // With Section1HighLevel 3 and Level1StarsNumber 2, the first five children of the Level1
        // button are checked as active, active, active, inactive, inactive.
        Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(0, 5).Select(i => level1.GetChild(i).gameObject.activeSelf));
        Assert.True(Find("Background1"));
        Do("click Level4");
        Assert.Equal(1, Scene);
        Do("click Level3");
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void StartingALevelBuildsItShowsTheScoresAndPansToTheCatapult()
    {
        PlayerPrefs.SetInt("Level1HighScore", 700);
        Play("click Skip", "click Play", "click Section 1", "click Level1");
        Assert.True(Find("Level1(Clone)"));
        Assert.Equal("SCORE :0   HIGHSCORE :700", Text("Score"));
        // The level opens with the camera at x = 25 and pans back to 0 within the 4 seconds
        // waited.
        Assert.Equal(25, Camera.main.transform.position.x);
        Do("wait 4");
        Assert.Equal(0, Camera.main.transform.position.x);
    }

    [Fact]
    public void TheRockIsDraggedWithinMaxStretchReleasedAndFollowed()
    {
        StartLevel(1);
        Transform rock = All("Rock")[0].transform, catapult = Find("Catapult").transform;
        Do("press -8.5 0", "move -9 -1");
        Assert.Equal(new Vector2(-9, -1), (Vector2)rock.position);
        // Dragging to (-14, -0.14) is farther than allowed, so the rock stops 3 units from the
        // catapult, compared to 3 decimal places.
        Do("move -14 -0.14");
        Assert.Equal(3, (rock.position - catapult.position).magnitude, 3);
        Do("release", "wait 1");
        Assert.True(rock.position.x > 0);
        Assert.True(Camera.main.transform.position.x > 0);
    }

    [Fact]
    public void CameraPansWithinItsLimitsAndPinchZooms()
    {
        StartLevel(1);
        Do("swipe -50");
        // A swipe of -50 pixels moves the camera to x = 10, and a further -200 stops at the limit
        // of 25.
        Assert.Equal(10, Camera.main.transform.position.x, 3);
        Do("swipe -200");
        Assert.Equal(25, Camera.main.transform.position.x);
        Do("pinch -100");
        Assert.Equal(100, Camera.main.fieldOfView, 3);
        // Pinching out by 100 gives a field of view of 100 and puts farLeft at 12.5 * 10 / 29,
        // about 4.31; pinching in by 1000 ends at 90.
        Assert.Equal(12.5f * 10 / 29, Find("farLeft").transform.position.x, 3);
        Do("pinch 1000");
        Assert.Equal(90, Camera.main.fieldOfView);
    }

    [Fact]
    public void AHardHitBreaksAPlankForItsPrize()
    {
        StartLevel(1);
        Shoot("move -11 -1", 3);
        // Single throws unless exactly one plank has broken after the 3 second wait.
        PlankManager broken = All("Plank").Single(Gone).GetComponent<PlankManager>();
        Assert.Equal(broken.prize, Manager.score);
        Assert.Equal("SCORE :" + broken.prize + "   HIGHSCORE :0", Text("Score"));
    }

    [Fact]
    public void PlankDamageNeedsAHardHitShowsTheDamagedSpriteAtHalfHealthAndBreaksAtZero()
    {
        StartLevel(1);
        var plank = All("Plank")[0].GetComponent<PlankManager>();
        GameObject rock = All("Rock")[1], ground = Find("Ground");
        // The plank loses nothing at 4.4, 44 health at speed 9 (100 to 56) and 13 at speed 5 (56
        // to 43); only at 43 does the Damaged sprite appear.
        Hit(plank, rock, 4.4f);
        Assert.Equal(100, plank.health);
        Hit(plank, rock, 9);
        Assert.Equal(56, plank.health);
        Assert.Null(plank.GetComponent<SpriteRenderer>().sprite);
        Hit(plank, rock, 5);
        Assert.Equal(43, plank.health);
        Assert.Equal("Damaged", plank.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(0, Manager.score);
        plank.ReduceHealth();
        // After ReduceHealth even a ground hit at 5 breaks it, and its prize reaches the score
        // within the 0.3 seconds waited.
        Hit(plank, ground, 5);
        Assert.True(Gone(plank.gameObject));
        Do("wait 0.3");
        Assert.Equal(plank.prize, Manager.score);
    }

    [Fact]
    public void AHardHitKnocksAMonkeyOutForItsPrize()
    {
        StartLevel(1);
        Shoot(Shot, 3);
        Assert.Null(Find("Face"));
        Assert.Equal(0, Boundary.levelMonkeyNumber);
        Assert.True(Manager.score >= 2000);
    }

    [Fact]
    public void MonkeysAndTheBombBoxNeedAHardEnoughHit()
    {
        PlayerPrefs.SetInt("Section1HighLevel", 4);
        StartLevel(4);
        GameObject monkey = Find("Monkey"), box = Find("Bomb Box"), rock = All("Rock")[1];
        // The monkey stays up at 4.9 and goes at 5; the bomb box holds at 2.2 and explodes at 2.3,
        // leaving Explosion, and is gone 0.5 seconds later.
        Hit(monkey.GetComponent<EnemyManager>(), rock, 4.9f);
        Hit(box.GetComponent<Bomb>(), rock, 2.2f);
        Do("wait 0.1");
        Assert.True(Find("Face"));
        Assert.True(Find("Bomb Box"));
        Hit(monkey.GetComponent<EnemyManager>(), rock, 5);
        Hit(box.GetComponent<Bomb>(), rock, 2.3f);
        Do("wait 0.1");
        Assert.Null(Find("Face"));
        Assert.True(Find("Explosion"));
        Do("wait 0.5");
        Assert.Null(Find("Bomb Box"));
    }

    [Fact]
    public void TheBombBoxAndTheGrenadeExplodeAndBreakPlanks()
    {
        PlayerPrefs.SetInt("Section1HighLevel", 4);
        StartLevel(4);
        Shoot("move -10 -0.5", 5);
        Assert.Null(Find("Bomb Box"));
        Assert.All(All("Plank"), p => Assert.True(Gone(p)));
        StartLevel(4);
        // Two Over shots leave the last rock for Shot, which is expected to give two Fuse objects
        // after 0.2 seconds and a Halo after 4 more.
        Shoot(Over);
        Shoot(Over);
        Do("press -8.5 0", Shot, "release", "wait 0.2");
        Assert.Equal(2, All("Fuse").Length);
        Do("wait 4");
        Assert.True(Find("Halo"));
        Assert.All(All("Plank"), p => Assert.True(Gone(p)));
    }

    [Fact]
    public void TheNextRockIsReadyOnceTheShotHasSettled()
    {
        StartLevel(1);
        GameObject[] rocks = All("Rock");
        Shoot(Short, 1.5f);
        // After 1.5 seconds the rock is still faster than 0.025 per second, and the same rock
        // stays the projectile until it has settled.
        Assert.True(rocks[0].GetComponent<Rigidbody2D>().velocity.sqrMagnitude > 0.025f * 0.025f);
        Assert.Equal(rocks[0].GetComponent<Rigidbody2D>(), Boundary.projectile);
        Do("wait 5");
        Assert.Equal(rocks[1].GetComponent<Rigidbody2D>(), Boundary.projectile);
        Assert.Equal(new Vector2(-8.5f, -0.14f), (Vector2)rocks[1].transform.position);
        Assert.Equal(0, Camera.main.transform.position.x);
        Assert.True(rocks[1].GetComponent<ProjectileDragging>().enabled);
    }

    [Fact]
    public void WinningCountsTheScoreWithTheRockBonusAndUnlocksTheNextLevel()
    {
        StartLevel(1);
        Shoot(Shot);
        int beforeBonus = Manager.score;
        Do("wait 20");
        // Level 1 holds three rocks and Shot uses one, so the two left add 2 * 5000 to the score
        // once the 20 seconds have passed.
        Assert.Equal(beforeBonus + 2 * 5000, Manager.score);
        Assert.Equal("SCORE :" + Manager.score, Text("Level Score"));
        Assert.Equal("HIGHSCORE :" + Manager.score, Text("Level High Score"));
        Assert.Equal(Manager.score, PlayerPrefs.GetInt("Level1HighScore"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level1StarsNumber"));
        Assert.Equal(2, PlayerPrefs.GetInt("Section1HighLevel"));
        Assert.True(Find("Medal"));
        Do("click Next");
        Assert.True(Find("Level2(Clone)"));
    }

    [Fact]
    public void StarsFollowTheTaskScoreAndNeitherStarsNorTheHighScoreFall()
    {
        StartLevel(1);
        // Each pair is a score and the stars expected after it: 5849 gives 0, 5850 gives 1, 9750
        // gives 2, 13000 gives 3, and a later 6000 still leaves 3 with the high score kept at
        // 13000.
        foreach (var (score, stars) in new[] { (15, 0), (5849, 0), (5850, 1), (9750, 2), (13000, 3), (6000, 3) })
        {
            Manager.score = score;
            Manager.OpenNextLevelPanel();
            Do("wait 8");
            Assert.Equal(stars, PlayerPrefs.GetInt("Level1StarsNumber"));
            Assert.Equal("SCORE :" + score, Text("Level Score"));
        }
        Assert.Equal(13000, PlayerPrefs.GetInt("Level1HighScore"));
        Assert.Equal("HIGHSCORE :13000", Text("Level High Score"));
    }

    [Fact]
    public void ClearingASectionsLastLevelUnlocksTheNextSectionAndAnEarlierLevelUnlocksNothing()
    {
        PlayerPrefs.SetInt("Section1HighLevel", 15);
        StartLevel(1);
        Manager.OpenNextLevelPanel();
        Do("wait 8");
        Assert.Equal(15, PlayerPrefs.GetInt("Section1HighLevel"));
        // The default 1 passes whether the key is missing or stored as 1, so clearing level 1 must
        // not raise the section lock; clearing level 15 raises it to 2.
        Assert.Equal(1, PlayerPrefs.GetInt("OpenSelectedLock", 1));
        StartLevel(15);
        Manager.OpenNextLevelPanel();
        Do("wait 8");
        Assert.Equal(2, PlayerPrefs.GetInt("OpenSelectedLock"));
        Do("click Main Menu", "click Play", "click Section 2");
        Assert.True(Find("Section2"));
    }

    [Fact]
    public void NoRocksLeftAndMonkeysUpAfter15SecondsIsGameOver()
    {
        StartLevel(1);
        Shoot(Short);
        Shoot(Short);
        // The third shot's wait of 14 seconds shows no Game Over panel yet; 4 seconds more, 18
        // after the release, brings it up.
        Shoot(Short, 14);
        Assert.Null(Find("Game Over Panel"));
        Do("wait 4");
        Assert.True(Find("Game Over Panel"));
        Assert.True(Find("Replay"));
    }

    [Fact]
    public void AWinWithTheLastRockCancelsTheGameOver()
    {
        StartLevel(1);
        Shoot(Short);
        Shoot(Short);
        // Shot with the last rock and a 25 second wait must end on the Next Level panel, with no
        // Game Over panel.
        Shoot(Shot, 25);
        Assert.Null(Find("Game Over Panel"));
        Assert.True(Find("Next Level Panel"));
    }

    [Fact]
    public void PauseBlocksTheRockAndContinueResumes()
    {
        StartLevel(1);
        Do("click Pause", "wait 1");
        Assert.Equal("Level 1", Text("Level"));
        Assert.Null(Find("Game Panel"));
        Do("press -8.5 0", "move -11 -1");
        // While paused, pressing and dragging leave the rock at its rest spot (-8.5, -0.14).
        Assert.Equal(new Vector2(-8.5f, -0.14f), (Vector2)All("Rock")[0].transform.position);
        Do("release", "click Continue", "wait 1");
        Assert.True(Find("Game Panel"));
        Assert.Null(Find("Paused Panel"));
        // One second after Continue the Boundary's collider is disabled.
        Assert.False(Find("Boundary").GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void ReplayNextLevelAndMainMenu()
    {
        StartLevel(1);
        Shoot(Short, 1);
        Do("click Pause", "click Replay");
        // Replay after a shot puts the first rock back left of x = -8.
        Assert.True(All("Rock")[0].transform.position.x < -8);
        Manager.PlayNextLevelFunction();
        Do("wait 0.1");
        Assert.True(Find("Level2(Clone)"));
        Do("click Pause", "click Main Menu");
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void NextLevelCrossesIntoTheNextSectionButNotPastTheLast()
    {
        PlayerPrefs.SetInt("Section1HighLevel", 15);
        StartLevel(15);
        // Next from level 15 crosses into scene Section2 with Level16, while next from level 60 in
        // section 4 rebuilds Level60.
        Manager.PlayNextLevelFunction();
        Do("wait 0.1");
        Assert.Equal("Section2", SceneManager.GetActiveScene().name);
        Assert.True(Find("Level16(Clone)"));
        PlayerPrefs.SetInt("OpenSelectedLock", 4);
        PlayerPrefs.SetInt("Section4HighLevel", 15);
        StartLevel(60, 4);
        Manager.PlayNextLevelFunction();
        Do("wait 0.1");
        Assert.True(Find("Level60(Clone)"));
    }

    [Fact]
    public void TheMenuBannerHidesAndInterstitialsShow()
    {
        Play("click Skip", "click Information", "click Back", "click Play", "click Section 1", "click Back");
        // Only lines starting "Ad menu-" count, cut 2 characters past their first colon and
        // trimmed, so these six events must appear in this order.
        Assert.Equal(new[] { "banner 320x50 at Bottom shown", "banner hidden", "interstitial shown", "banner hidden", "banner hidden", "interstitial shown" },
            output.ToString().Split('\n').Where(l => l.StartsWith("Ad menu-")).Select(l => l.Substring(l.IndexOf(':') + 2).Trim()));
    }
}
