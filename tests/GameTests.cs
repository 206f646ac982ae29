/*
 * These tests run the game end to end. Start points the save path at a per-test temp folder,
 * optionally writes a save, clears every Singleton_Normal instance, seeds Random, captures console
 * output and loads the program for a given store. The tests then drive it with Player key, tap,
 * click and wait calls. They read results from GameManager, GameDataManager.gameParam, the
 * captured log and private map fields reached by reflection. Cur, Tile and Next inspect the map to
 * pick a jump onto a standing, non-trap tile, and Die walks into a hole to end a run. Parallel
 * runs are turned off because all of this state is static.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as the host does, on its own save folder, and drives it with
/// frames, keys, taps and button calls.
/// </summary>
public class GameTests
{
    /// <summary>
    /// This collects all console output once Start redirects to it, including the stub's Debug.Log.
    /// A second Start in the same test reuses this writer, so earlier sessions' lines stay in Log
    /// and Count.
    /// </summary>
    StringWriter _log = new StringWriter();
    /// <summary>
    /// xUnit creates one instance per test, so each test gets its own folder. Repeated Start calls
    /// within one test reuse that folder, which is how a restart reads the earlier save.
    /// </summary>
    string _dir = Path.Combine(Path.GetTempPath(), "roadgame-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// The value is read through the static field every time, because Start replaces gameParam with
    /// a new object when it writes a save.
    /// </summary>
    static GameParam Data { get { return GameDataManager.gameParam; } }
    static GameManager Game { get { return GameManager.get; } }
    string Log { get { return _log.ToString(); } }

    /// <summary>
    /// Starts the program (again, on the same save folder) and waits for the cover. A save is
    /// written first, as an earlier session would have left it.
    /// </summary>
    void Start(GameManager.VersionType store = GameManager.VersionType.PC, Action<GameParam> save = null)
    {
        Directory.CreateDirectory(_dir);
        // The save path is redirected before any save is written or loaded.
        Application.persistentDataPath = _dir;
        if (save != null)
        {
            // The save starts from a new GameParam rather than the previous session's values, so
            // only what the callback sets differs.
            GameDataManager.gameParam = new GameParam();
            save(Data);
            GameDataManager.Instance.writeData();
        }
        // A new program: no singleton is left from the last one.
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
        {
            // This matches each non-generic class whose direct base is a closed
            // Singleton_Normal<T>, e.g. X : Singleton_Normal<X>. A class deriving further down the
            // chain is not matched.
            if (!t.IsGenericType && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton_Normal<>))
            {
                // Each closed generic type has its own static _instance. If it were not nulled,
                // loading again would reuse the last session's objects.
                t.BaseType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }
        // A fixed seed keeps the random sequence, and so the generated road, the same on every
        // run.
        UnityEngine.Random.InitState(7);
        // Output is redirected before loading so that startup lines such as the cover music are
        // captured.
        Console.SetOut(_log);
        Player.Load(store);
        Player.Wait(5);
    }

    static void Play()
    {
        Player.Click("CoverPanel", "Click_Play");
        // This waits for the cover to leave and the character to land.
        // PlayFromTheCover_LandsOnTheRoad checks state 1 and position x 60 after it.
        Player.Wait(3.6f);
    }

    static object Get(object o, string field)
    {
        // This covers public and private instance fields. GetField gives null for an unknown name,
        // so GetValue then throws.
        return o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// Type of the standing tile at step, lane (-1 where none stands); a type given is set first.
    /// </summary>
    static int Tile(int step, int lane, int type = -1)
    {
        // _map is keyed by a (step, lane) tuple. A missing tile is treated like a fallen one and
        // gives -1.
        object c = ((IDictionary)Get(MapManager.get, "_map"))[(step, lane)];
        if (c == null || (bool)Get(c, "isFall"))
        {
            return -1;
        }
        if (type >= 0)
        {
            // The type field is looked up as public. It is set only on a standing tile.
            c.GetType().GetField("type").SetValue(c, type);
        }
        return (int)Get(c, "type");
    }

    static (int, int) Cur()
    {
        // The tile at CurIndex in _cubes carries the character's step and lane; right after Play
        // this is (0, 0).
        object c = ((IList)Get(MapManager.get, "_cubes"))[MapManager.get.CurIndex];
        return ((int)Get(c, "step"), (int)Get(c, "lane"));
    }

    /// <summary>
    /// The key onto the next standing tile that is not a trap; a type given is set on it.
    /// </summary>
    static string Next(int type = -1)
    {
        (int s, int l) = Cur();
        int a = Tile(s + 1, l + 1);
        // Key a moves to lane l+1 and d to lane l-1. For example, at (0, 0), a is chosen when (1,
        // 1) stands and is not type 2, and otherwise d goes to (1, -1). The road check at the end
        // of this file asserts that this target is then standing and not a trap.
        string key = a >= 0 && a != 2 ? "a" : "d";
        Tile(s + 1, key == "a" ? l + 1 : l - 1, type);
        return key;
    }

    static void Hop(string key)
    {
        Player.Key(key);
        // The wait of 0.4 covers one jump, and callers read Cur right after it.
        Player.Wait(0.4f);
    }

    /// <summary>
    /// Jumps into a hole (or back until one is found) and waits until the over panel takes taps.
    /// </summary>
    static void Die()
    {
        while (Game.IsStart)
        {
            (int s, int l) = Cur();
            // A missing or fallen tile on the a side is tried first, then on the d side. Otherwise
            // s is pressed to go back one step and look again, until the run stops.
            Hop(Tile(s + 1, l + 1) < 0 ? "a" : Tile(s + 1, l - 1) < 0 ? "d" : "s");
        }
        Player.Wait(3.2f);
    }

    static GameObject Over(string name)
    {
        // In Unity, Transform.Find also finds inactive children, so a hidden button such as
        // MediaButton can still be read.
        return GameObject.Find("Canvas").transform.Find("OverPanel").Find(name).gameObject;
    }

    int Count(string text)
    {
        // Splitting gives one more piece than there are occurrences. For example, "xAyA" split on
        // "A" gives three pieces, so the count is 2.
        return Log.Split(text).Length - 1;
    }

    [Fact]
    public void Start_LoadsTheSaveAndShowsTheCover()
    {
        Start(save: p => p.curSuger = 7);
        Assert.Equal(7, Data.curSuger);
        Assert.Equal('1', Data.RolerConfig[0]);
        // IsStart is already true on the cover, before Play, so Die's loop only ends when a run is
        // over.
        Assert.True(Game.IsStart);
        Assert.Contains("[CoverPanel] PlayButton RolesButton", Player.Screen());
        Assert.Contains("Audio: play V2_FM", Log);
    }

    [Fact]
    public void PlayFromTheCover_LandsOnTheRoad()
    {
        Start();
        Play();
        Assert.Equal(1, Game.CurState);
        Assert.True(Game.IsStart);
        // Position x is 60 plus 20 per step and z is 20 per lane. The jump tests below see x 80 at
        // step 1, 280 at step 11 and 40 at step -1.
        Assert.Equal("(60.0, 0.0, 0.0)", Game.RolerContent.transform.position.ToString());
        Assert.DoesNotContain("[CoverPanel]", Player.Screen());
        // resetTime is 1 after the first Play on a fresh save.
        Assert.Equal(1, Data.resetTime);
    }

    [Fact]
    public void Jumps_ByKeysTapsAndButtons()
    {
        Start();
        Play();
        Hop(Next());
        Assert.Equal(1, Data.curDis);
        (int s, int l) = Cur();
        Assert.Equal(new Vector3(80, 0, l * 20).ToString(), Game.RolerContent.transform.position.ToString());
        // Joystick 0: the left quarter of the screen jumps L, the right quarter R, the middle W.
        Player.Tap(Next() == "a" ? 100 : 1000, 900);
        Player.Wait(0.4f);
        Assert.Equal(2, Cur().Item1);
        Player.Tap(540, 900);
        Player.Wait(0.4f);
        // The middle tap moved back from step 2 to the tile the first hop reached, at lane l.
        Assert.Equal((1, l), Cur());

        // A restart on the same folder with joystickType 2 makes a side tap do nothing (curDis
        // stays 0), while ButtonJump with L or R still jumps.
        Start(save: p => p.joystickType = 2);
        Play();
        Player.Tap(Next() == "a" ? 100 : 1000, 900);
        Player.Wait(0.4f);
        Assert.Equal(0, Data.curDis);
        Player.Click("GameManager", "ButtonJump", Next() == "a" ? "L" : "R");
        Player.Wait(0.4f);
        Assert.Equal(1, Data.curDis);
    }

    [Fact]
    public void Tiles_CandyTrapHoleAndFall()
    {
        Start();
        Play();
        // A large FallTime keeps tiles standing through the waits below. Later it is cut to 0.6 so
        // that the tile under the character falls.
        MapManager.get.FallTime = 1000;
        Hop(Next(3));
        (int s, int l) = Cur();
        string key = Next(2);
        Hop(key);
        Player.Wait(0.6f);
        // After landing on the type 2 tile and waiting, the character is back on step 1 at its old
        // lane and position.
        Assert.Equal((1, l), Cur());
        Assert.Equal(new Vector3(80, 0, l * 20).ToString(), Game.RolerContent.transform.position.ToString());
        Next(5);
        Hop(key);
        Hop(Next(3));
        Die();
        // 1 candy, then 2 for one eaten while big.
        Assert.Equal(3, Data.curSuger);
        Assert.Contains("ScoreText=3", Player.Screen());

        Player.Click("OverPanel", "Click_Play");
        Player.Wait(1.5f);
        MapManager.get.FallTime = 0.6f;
        Hop(Next());
        Player.Wait(5);
        Assert.False(Game.IsStart);
        // With FallTime at 0.6 and a 5 second wait, the run ends after one step and the over panel
        // shows 1.
        Assert.Contains("[OverPanel] ScoreText=1", Player.Screen());
    }

    [Fact]
    public void Grow_ThenBackToNormal()
    {
        Start();
        Play();
        MapManager.get.FallTime = 1000;
        Hop(Next(5));
        Player.Wait(1.5f);
        // The model is named Roler plus the chosen character's index, as the Roler1 and Roler3
        // checks below also show.
        Transform roler = Game.RolerContent.transform.Find("Roler0(Clone)");
        Assert.True(Game.IsSuper);
        // Type 5 under the character gives scale 1.5 after 1.5 s, and scale 1 again once a further
        // 19 s have passed.
        Assert.Equal(1.5f, roler.localScale.x, 3);
        Player.Wait(19);
        Assert.False(Game.IsSuper);
        Assert.Equal(1f, roler.localScale.x, 3);
    }

    [Fact]
    public void SpecialItem_FlightAndSanta()
    {
        Start();
        Play();
        string key = Next(4);
        Hop(key);
        Assert.True(Game.IsFly);
        Player.Wait(2);
        Assert.False(Game.IsFly);
        // On scene 0, type 4 gives a flight of under 2 s that lands ten steps on: step 11 at x 280
        // (60 + 11 × 20), on the lane the hop reached.
        Assert.Equal(11, Data.curDis);
        Assert.Equal(11, Cur().Item1);
        Assert.Equal(new Vector3(280, 0, key == "a" ? 20 : -20).ToString(), Game.RolerContent.transform.position.ToString());

        // On scene 1 the same tile gives the bell. Santa is not there 0.8 s after the hop, arrives
        // by 2.9 s, and the bell ends within a further 9 s, leaving maxBell at 1.
        Start(save: p => p.curSenceIndex = 1);
        Play();
        MapManager.get.FallTime = 1000;
        Hop(Next(4));
        Player.Wait(0.4f);
        Assert.True(Game.IsBell);
        Assert.False(Game.IsSantaCome);
        Player.Wait(2.1f);
        Assert.True(Game.IsSantaCome);
        Player.Wait(9);
        Assert.False(Game.IsBell);
        Assert.Equal(1, Data.maxBell);
    }

    [Fact]
    public void OverPanel_StepsBestCandyAndBadge()
    {
        Start(GameManager.VersionType.Ios, p => { p.maxDis = 1; p.curSuger = 19; });
        Play();
        Hop(Next(3));
        Hop(Next());
        Die();
        string screen = Player.Screen();
        // From a saved best of 1 and 19 candy, a candy hop and one more hop make 2 steps, a new
        // best, and 20 candy. The Ios store also posts the score.
        Assert.Contains("ScoreText=2 BestText=2 SugerText=20", screen);
        Assert.Contains("RolerButton_NewMark", screen);
        Assert.Contains("GameServer: score Score 2", Log);
        Assert.Equal(20, Data.maxSuger);
        // This run turns the second character's flag to '1' and shows its new mark on the over
        // panel.
        Assert.Equal('1', Data.RolerConfig[1]);
    }

    [Fact]
    public void OverPanelButtons_PlayAgainHomeAndCharacters()
    {
        // RolerConfig holds 24 flags of '0' or '1'. Here two are set, so the character screen has
        // a second one to pick.
        Start(save: p => p.RolerConfig = "1100" + new string('0', 20));
        Play();
        Hop(Next());
        Die();
        Player.Click("OverPanel", "Click_Play");
        Player.Wait(1.5f);
        Assert.True(Game.IsStart);
        Assert.Equal(0, Data.curDis);
        Assert.Equal(0, MapManager.get.CurIndex);
        // Playing again resets distance, map index and position to those of a fresh run.
        Assert.Equal("(60.0, 0.0, 0.0)", Game.RolerContent.transform.position.ToString());

        Die();
        Player.Click("OverPanel", "Click_HomeButton");
        Player.Wait(2);
        Assert.Equal(0, Game.CurState);
        // Carriage returns are removed so the check holds with either line ending.
        Assert.StartsWith("[CoverPanel] PlayButton RolesButton\n", Player.Screen().Replace("\r", ""));

        Play();
        Die();
        Player.Click("OverPanel", "Click_RolerButton");
        Player.Wait(2);
        Assert.Equal(3, Game.CurState);
        Assert.Contains("[CoverPanel] PlayButton PrevButton NextButton BackButton", Player.Screen());
        Player.Click("CoverPanel", "Click_Next");
        // Next moves the choice from character 0 to character 1, the only other one unlocked.
        Assert.Equal(1, Data.curRoler);
        Player.Click("CoverPanel", "Click_Back");
        Player.Wait(1.5f);
        Assert.Equal(0, Game.CurState);
        Player.Click("CoverPanel", "Click_Roles");
        Player.Click("CoverPanel", "Click_Play");
        Player.Wait(3.6f);
        Assert.True(Game.IsStart);
        // Roles and then Play from the cover starts a run with character 1.
        Assert.NotNull(Game.RolerContent.transform.Find("Roler1(Clone)"));
    }

    [Fact]
    public void RankStarShareAndMedia_PerStore()
    {
        // Each row gives a store, the line Rank adds, the line Star adds and a line Share adds. PC
        // comes first, so the check that no "Ads:" line exists runs before any other store has
        // logged one.
        string[][] expect = new string[][] {
            new string[] { "PC", "Popup: PC version not include leaderboards", "OpenURL https://studio.example/", "Share: OMG! I jumped 0 Steps in #DropRoad.  https://studio.example/ [image 512x512]" },
            new string[] { "Ios", "GameServer: leaderboards", "OpenURL https://store.example/app/YOUR_APP_STORE_ID", "drop-road/idYOUR_APP_STORE_ID" },
            new string[] { "Google", "GameServer: signed in\nGameServer: leaderboards", "OpenURL https://store.example/app/" + Application.identifier, "details?id=" + Application.identifier },
            new string[] { "Amazon", "Popup: Current version not include leaderboards", "OpenURL https://studio.example/", "Share: OMG!" },
            new string[] { "Taptap", "Popup: Beta version not include leaderboards", "OpenURL https://www.taptap.com/app/YOUR_TAPTAP_APP_ID", "taptap.com" },
        };
        foreach (string[] e in expect)
        {
            Start((GameManager.VersionType)Enum.Parse(typeof(GameManager.VersionType), e[0]));
            Play();
            Die();
            // The Rank line must not be logged before the clicks. The rows' Rank lines all differ,
            // so earlier rows do not break this check.
            Assert.DoesNotContain(e[1], Log);
            foreach (string button in new string[] { "Click_RankButton", "Click_StarButton", "Click_ShareButton" })
            {
                Player.Click("OverPanel", button);
            }
            Assert.Contains(e[1], Log);
            Assert.Contains(e[2], Log);
            Assert.Contains(e[3], Log);
            Assert.Equal(e[0] != "PC", Log.Contains("Ads: ready"));
            Assert.Equal(e[0] == "PC", !Log.Contains("Ads:"));
        }
        // This runs on the last store in the table, Taptap. Watching the rewarded video leaves
        // curSuger at 20 and adsTime at 1.
        Player.Click("OverPanel", "Click_MediaButton");
        Assert.Contains("Ads: rewarded video watched to the end", Log);
        Assert.Equal(20, Data.curSuger);
        Assert.Equal(1, Data.adsTime);
    }

    [Fact]
    public void Unlocks_ByRulesAToD_KeptAcrossARestart()
    {
        Start(save: p => { p.curSuger = 20; p.maxDis = 50; p.adsTime = 5; });
        // The saved candy 20, best 50 and ads 5 already unlock characters 0, 1, 3 and 5 when the
        // save is loaded, before any run.
        Assert.Equal("110101" + new string('0', 18), Data.RolerConfig);
        Assert.Contains("RolesButton_NewMark", Player.Screen());
        Player.Click("CoverPanel", "Click_Roles");
        Player.Click("CoverPanel", "Click_Next");
        Player.Click("CoverPanel", "Click_Next");
        // Two presses of Next from 0 reach 3, past the locked character 2.
        Assert.Equal(3, Data.curRoler);

        Start();
        // A restart without a new save reads the same folder, which keeps the chosen character and
        // the flags, and hasNew is false.
        Assert.Equal(3, Data.curRoler);
        Assert.Equal("110101" + new string('0', 18), Data.RolerConfig);
        Assert.False(Data.hasNew);
        Play();
        Assert.NotNull(Game.RolerContent.transform.Find("Roler3(Clone)"));
    }

    [Fact]
    public void Achievements_AtTheirThresholds()
    {
        // Best 99, candy 100, five flags and 99 games plus this Play (100) reach 50points,
        // 100candies, 5characters and 100games, but not the next tier of each.
        Start(GameManager.VersionType.Ios, p => { p.maxDis = 99; p.maxSuger = 100; p.RolerConfig = "11111" + new string('0', 19); p.resetTime = 99; });
        Play();
        Die();
        foreach (string id in new string[] { "50points", "100candies", "5characters", "100games" })
        {
            // The trailing newline makes the id match whole rather than as the start of a longer
            // line.
            Assert.Contains("GameServer: achievement " + id + "\n", Log.Replace("\r", ""));
        }
        foreach (string id in new string[] { "100points", "500candies", "10characters", "witch", "giant" })
        {
            Assert.DoesNotContain("GameServer: achievement " + id + "\n", Log.Replace("\r", ""));
        }
        Assert.Contains("Audio: play Notification_Smooth", Log);
    }

    [Fact]
    public void GiftBox_FallsAndOpens()
    {
        Start();
        Player.Click("GameManager", "GetGift");
        Player.Wait(1);
        Assert.Contains("Audio: play VFX_GiftBoxDown", Log);
        Player.Wait(1.5f);
        Transform gift = Game.transform.Find("GiftBox(Clone)");
        // After 2.5 s the box sits at local y 45 without its Cube child and with the EX particles
        // playing.
        Assert.Equal(45, gift.localPosition.y, 3);
        Assert.True(gift.Find("Cube") == null);
        Assert.True(gift.Find("EX").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void BackKey_QuitsOnTheAndroidStores()
    {
        foreach (GameManager.VersionType store in Enum.GetValues(typeof(GameManager.VersionType)))
        {
            Start(store);
            Player.Key("escape");
            bool android = store == GameManager.VersionType.Google || store == GameManager.VersionType.Amazon || store == GameManager.VersionType.Taptap;
            // Only Google, Amazon and Taptap quit on escape. isQuitting is set by the stub's
            // Application.Quit.
            Assert.Equal(android, Application.isQuitting);
        }
    }

    [Fact]
    public void UnlockRules_ENeverAndDWithAdsOff()
    {
        Start(save: p => { p.isShowAds = false; p.curSuger = 10000; p.maxDis = 10000; p.RolerConfig = new string('0', 23) + "1"; });
        // Huge candy and distance with ads off unlock all 24 characters when the save is loaded.
        Assert.Equal(new string('1', 24), Data.RolerConfig);
        Game.AllUnlockParam[5] = new string[] { "E" };
        Data.RolerConfig = "11111011" + new string('1', 16);
        Data.hasNew = false;
        // With rule E as slot 5's only unlock entry and its flag cleared to '0', a direct check
        // leaves it at '0' and raises no hasNew.
        Game.CheckRolerUnlock();
        Assert.Equal("11111011", Data.RolerConfig[..8]);
        Assert.False(Data.hasNew);

        Start(save: p => p.adsTime = 4);
        // adsTime 4 leaves character 5 locked, while the save with 5 earlier unlocked it.
        Assert.Equal('0', Data.RolerConfig[5]);
    }

    [Fact]
    public void Record_OnlyWhenStrictlyGreater()
    {
        Start(GameManager.VersionType.Ios, p => p.maxDis = 1);
        Play();
        Hop(Next());
        Die();
        Assert.Equal(1, Data.maxDis);
        Assert.DoesNotContain("GameServer: score Score", Log);
        // One step only ties the saved best of 1. There is then no new record and no score post,
        // and the score text is yellow.
        Assert.Equal(Color.yellow.ToString(), Over("ScoreText").GetComponent<Text>().color.ToString());
    }

    [Fact]
    public void Interstitial_OnlyOffPcOnEvenRunsFromTheFourth()
    {
        foreach (GameManager.VersionType store in new GameManager.VersionType[] { GameManager.VersionType.PC, GameManager.VersionType.Google })
        {
            // resetTime starts at 2, so the 16 runs are counted 3 to 18. Every interstitial seen
            // must fall on an even count of at least 4.
            Start(store, p => p.resetTime = 2);
            Play();
            int shown = 0;
            for (int run = 0; run < 16; run++)
            {
                int before = Count("Ads: interstitial");
                Die();
                if (Count("Ads: interstitial") > before)
                {
                    Assert.True(Data.resetTime >= 4 && Data.resetTime % 2 == 0);
                    shown++;
                }
                Player.Click("OverPanel", "Click_Play");
                Player.Wait(1.5f);
            }
            Assert.Equal(store != GameManager.VersionType.PC, shown > 0);
        }
    }

    [Fact]
    public void MediaButton_OnlyOffPcAfterMoreThan15StepsWithCandy()
    {
        foreach (GameManager.VersionType store in new GameManager.VersionType[] { GameManager.VersionType.PC, GameManager.VersionType.Google })
        {
            Start(store);
            Play();
            bool shown = false;
            for (int run = 0; run < 8 && !shown; run++)
            {
                // A candy hop and 15 more hops make 16 steps with candy, which may show the
                // button. Rounds repeat, up to 8, until it is shown.
                Hop(Next(3));
                for (int i = 0; i < 15; i++)
                {
                    Hop(Next());
                }
                Die();
                shown = Over("MediaButton").activeSelf;
                Player.Click("OverPanel", "Click_Play");
                Player.Wait(1.5f);
                Hop(Next(3));
                Die();
                // A run of one candy step must never show the button.
                Assert.False(Over("MediaButton").activeSelf);
                Player.Click("OverPanel", "Click_Play");
                Player.Wait(1.5f);
            }
            Assert.Equal(store != GameManager.VersionType.PC, shown);
        }
    }

    [Fact]
    public void PanelStack_PausesAndResumesInOrder()
    {
        Start();
        CanvasGroup cover = GameObject.Find("CoverPanel").GetComponent<CanvasGroup>();
        UIManager.Instance.pushPanel(UIPanelType.OverPanel);
        Player.Wait(0.1f);
        // Pushing the over panel onto the cover turns off the cover's raycasts while the over
        // panel shows.
        Assert.False(cover.blocksRaycasts);
        Assert.True(Over("ScoreText").activeInHierarchy);
        OverPanel over = GameObject.Find("OverPanel").GetComponent<OverPanel>();
        over.OnPushPanel("GamePanel");
        Assert.True(GameManager.get.GamePanel.activeSelf);
        Assert.False(over.GetComponent<CanvasGroup>().blocksRaycasts);
        // OnPushPanel shows GamePanel and blocks the over panel, and OnClosePanel undoes both.
        over.OnClosePanel();
        Assert.False(GameManager.get.GamePanel.activeSelf);
        Assert.True(over.GetComponent<CanvasGroup>().blocksRaycasts);
        UIManager.Instance.popPanel();
        Assert.False(Over("ScoreText").activeInHierarchy);
        Assert.True(cover.blocksRaycasts);
        Assert.True(cover.gameObject.activeSelf);
        // The first pop hides the over panel and gives the cover its raycasts back. The second pop
        // hides the cover itself.
        UIManager.Instance.popPanel();
        Assert.False(cover.gameObject.activeSelf);
    }

    [Fact]
    public void Road_LRWTargetsAndTrapsBesideThePath()
    {
        Start();
        Play();
        MapManager.get.FallTime = 1000;
        // Moves are made directly. The returned x, y, z is the target position and w the target's
        // type.
        Vector4 p = MapManager.get.GoNextAndGetType("L");
        Assert.Equal(new Vector3(80, 0, 20).ToString(), ((Vector3)p).ToString());
        Assert.Equal(Tile(1, 1) < 0 ? 1 : Tile(1, 1), (int)p.w);
        // Where no tile stands at (1, 1), L still targets (80, 0, 20) but w is 1 and the character
        // stays on (0, 0).
        Assert.Equal(Tile(1, 1) < 0 ? (0, 0) : (1, 1), Cur());
        p = MapManager.get.GoNextAndGetType("R");
        Assert.Equal(Tile(1, 1) < 0 ? new Vector3(80, 0, -20).ToString() : new Vector3(100, 0, 0).ToString(), ((Vector3)p).ToString());
        MapManager.get.GoNextAndGetType("W");
        MapManager.get.GoNextAndGetType("W");
        Assert.Equal((0, 0), Cur());
        p = MapManager.get.GoNextAndGetType("W");
        Assert.Equal(1, (int)p.w);
        // A W from step 0 targets step -1 (x 40), where no tile stands, so w is 1.
        Assert.Equal(new Vector3(40, 0, 0).ToString(), ((Vector3)p).ToString());
        // Every step has a standing tile on L or R of the path, and a trap has a plain way beside it.
        for (int i = 0; i < 40; i++)
        {
            (int s, int l) = Cur();
            int a = Tile(s + 1, l + 1), d = Tile(s + 1, l - 1);
            Assert.True(a >= 0 || d >= 0);
            Assert.True(a != 2 || (d >= 0 && d != 2));
            Assert.True(d != 2 || (a >= 0 && a != 2));
            // Next's a and d map to L and R, so the loop walks 40 steps along tiles Next chose.
            MapManager.get.GoNextAndGetType(Next() == "a" ? "L" : "R");
        }
    }
}
