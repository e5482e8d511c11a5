/*
 * Plays the game's scenes through Player, which takes typed commands (key, click, move, scroll,
 * wait, type, submit) and returns the screen as text, then checks state read back from the scene
 * objects and the engine. Each test starts from Player.Boot with its own seed. StartGame also
 * opens the first level, and helpers turn world points into screen pixels through the main camera,
 * so clicks land on chosen citizens or on bare ground. Parallel runs are switched off because the
 * engine keeps frame, input, time and saved values in static classes that tests running at the
 * same time would share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scenes that example/ builds, with the commands a player types.
public class GameTests
{
    static Citizen[] Citizens => Object.FindObjectsOfType<Citizen>();
    static ShapeShifter Shifter => Object.FindObjectOfType<ShapeShifter>();
    static Transform View => Object.FindObjectOfType<CameraController>().transform;

    /// <summary>
    /// Space leaves the menu. The 1.1 s wait outlasts the curtain, which the level test shows
    /// closing within 0.5 s and open by 1.1 s.
    /// </summary>
    static void StartGame(int seed)
    {
        Player.Boot(seed);
        Player.Play("key Space");
        Player.Play("wait 1.1");
    }

    /// <summary>
    /// The format rounds the pixel position to whole numbers, so a point projecting to (412.6,
    /// 300.2) is sent as "click 413 300".
    /// </summary>
    static string At(string command, Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return Player.Play($"{command} {p.x:0} {p.y:0}");
    }

    /// <summary>
    /// Scans a 20 by 20 grid of points spaced 0.2 apart, from -1.9 to 1.9 on x and z, row by row.
    /// It takes the first point more than 0.3 from every citizen; First throws if no point
    /// qualifies.
    /// </summary>
    static Vector3 EmptyGround() => Enumerable.Range(0, 400).Select(i => new Vector3(i % 20 * 0.2f - 1.9f, 0, i / 20 * 0.2f - 1.9f))
        .First(p => Citizens.All(c => Vector3.Distance(p, c.transform.position) > 0.3f));

    // A citizen with nobody else close enough to take the shot.
    static Citizen Alone(Func<Citizen, bool> which) =>
        Citizens.First(c => which(c) && Citizens.All(o => o == c || Vector3.Distance(o.transform.position, c.transform.position) > 0.2f));

    [Fact]
    public void AnyKeyOnTheMainMenuStartsTheGame()
    {
        Player.Boot(1);
        Assert.StartsWith("main menu", Player.Screen());
        // Q rather than Space shows that the menu answers to any key.
        Player.Play("key Q");
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotNull(GameManager.instance);
    }

    [Fact]
    public void EachLevelOpensBehindTheCurtainFullerAndDarker()
    {
        Player.Boot(1);
        Player.Play("key Space");
        Assert.Contains("curtain Close", Player.Play("wait 0.5"));
        Assert.Contains("curtain Open", Player.Play("wait 0.6"));
        Assert.Equal(12, Citizens.Length);
        Assert.Single(Citizens.OfType<ShapeShifter>());
        Assert.All(Citizens, c => Assert.True(Math.Abs(c.transform.position.x) <= 2 && Math.Abs(c.transform.position.z) <= 2));
        // Of the six level-1 lights, the first two start off.
        Assert.Equal(new[] { 0f, 0f, 1f, 1f, 1f, 1f }, GameManager.instance.lights.Select(l => l.intensity));
        Assert.DoesNotContain("curtain", Player.Play("wait 1"));

        var populations = new List<int> { 12 };
        for (int level = 2; level <= 10; level++)
        {
            // Each call moves on one level, so timeLeft is 65 at level 2 and 105 at level 10. The
            // tenth population falls back to 10 instead of continuing the climb.
            GameManager.instance.SetLevel();
            populations.Add(GameManager.instance.population);
            Assert.Equal(55 + 5 * level, GameManager.instance.timeLeft);
        }
        Assert.Equal(new[] { 12, 15, 18, 22, 27, 33, 41, 51, 63, 10 }, populations);
        Assert.All(GameManager.instance.lights, l => Assert.Equal(0, l.intensity));
    }

    [Fact]
    public void CitizensWearRandomBodiesWalkAndIdleAndPanicAtAShotForThreeSeconds()
    {
        StartGame(2);
        var humans = Citizens.Where(c => c.curCitizenType == Citizen.CitizenType.Human).Select(c => c.model.GetComponent<ModelSetter>()).ToArray();
        Assert.All(humans, h => Assert.StartsWith("HumanBodyVar", h.body.GetComponent<Renderer>().material.name));
        Assert.All(humans, h => Assert.NotNull(h.headTop.GetComponent<Renderer>().material));
        Assert.True(humans.Select(h => h.modelType).Distinct().Count() > 1);
        Assert.All(Citizens.Where(c => c.curCitizenType == Citizen.CitizenType.Dog), d => Assert.Null(d.model.GetComponent<ModelSetter>()));
        var start = Citizens.Select(c => c.transform.position).ToArray();
        Player.Play("wait 10");
        Assert.Contains(Citizens, c => c.curCitizenState == Citizen.CitizenState.Idle);
        Assert.Contains(Citizens, c => c.curCitizenState == Citizen.CitizenState.Walk && c.model.GetComponent<Animator>().GetInteger("AnimIndex") == 1);
        // Positions are compared by index, which holds only while FindObjectsOfType keeps
        // returning citizens in the same order.
        Assert.True(Citizens.Select(c => c.transform.position).Where((p, i) => Vector3.Distance(p, start[i]) > 0.5f).Count() > 6);

        Player.Play("wait 1");
        // The extra second before the shot lets the checks below start from a settled crowd.
        At("click", EmptyGround());
        Player.Play("wait 0.1");
        // A shot into bare ground must leave every collider enabled, meaning nobody was hit.
        Assert.All(Citizens, c => Assert.True(c.GetComponent<BoxCollider>().enabled));
        Assert.All(Citizens, c => Assert.True(c.panicIndicator.activeSelf && c.GetComponent<NavMeshAgent>().speed == 0.5f));
        Player.Play("wait 3");
        // Three seconds after the shot, every indicator is off and every agent is back at speed
        // 0.2.
        Assert.All(Citizens, c => Assert.False(c.panicIndicator.activeSelf || c.GetComponent<NavMeshAgent>().speed != 0.2f));
    }

    [Fact]
    public void TheShapeshifterSwitchesBetweenHumanAndDog()
    {
        StartGame(3);
        var types = new HashSet<Citizen.CitizenType>();
        for (int i = 0; i < 10; i++)
        {
            // The type is sampled every 2 s over 20 s. A ModelSetter must be present exactly when
            // the shifter is Human.
            Player.Play("wait 2");
            types.Add(Shifter.curCitizenType);
            Assert.Equal(Shifter.curCitizenType == Citizen.CitizenType.Human, Shifter.model.GetComponent<ModelSetter>() != null);
        }
        Assert.Equal(2, types.Count);
    }

    [Fact]
    public void AShotKillsAnInnocentForTenSecondsOrTheShapeshifterForTheNextLevel()
    {
        StartGame(4);
        var innocent = Alone(c => !(c is ShapeShifter));
        float timeLeft = GameManager.instance.timeLeft;
        string screen = At("click", innocent.transform.position);
        Assert.Equal("Death", innocent.model.GetComponent<Animator>().state);
        Assert.Contains("dead", screen);
        Assert.Contains("hurt", screen);
        // 10.02 is the 10 s penalty plus 0.02, the length of one frame.
        Assert.Equal(timeLeft - 10.02f, GameManager.instance.timeLeft, 0.01f);
        Assert.True(Camera.main.GetComponent<CameraShake>().shake_intensity > 0);

        At("click", Shifter.transform.position);
        // The first hit on the shapeshifter disables its collider and no other.
        Assert.Single(Citizens, c => !c.GetComponent<BoxCollider>().enabled);
        Player.Play("wait 1");
        timeLeft = GameManager.instance.timeLeft;
        // The second click, a second later, is the one whose screen shows the curtain closing.
        Assert.Contains("curtain Close", At("click", Shifter.transform.position));
        // The score must match the clock read just before that click, within 0.05.
        Assert.Equal(timeLeft, GameManager.instance.score, 0.05f);
        Assert.Contains("Level 2", Player.Play("wait 1.1"));
        Assert.Equal(15, Citizens.Length);
    }

    [Fact]
    public void TheCrosshairFollowsTheMouseAndLightsUpOverACitizen()
    {
        StartGame(5);
        Assert.Contains("highlighted", At("move", Citizens[3].transform.position));
        string screen = At("move", EmptyGround());
        Assert.DoesNotContain("highlighted", screen);
        // The mouse position is still the one the move command set, because Input.Clear resets
        // only keys, the button and the wheel.
        Assert.Contains($"crosshair at ({Input.mousePosition.x}, {Input.mousePosition.y})", screen);
    }

    [Fact]
    public void TheViewTurnsInQuarterStepsPastZeroAndZoomsWithinItsLimits()
    {
        StartGame(6);
        foreach (var (key, angle) in new[] { ("D", 270), ("A", 1), ("A", 90), ("RightArrow", 359), ("LeftArrow", 90) })
        {
            Player.Play("key " + key);
            Player.Play("wait 1");
            // eulerAngles keeps y in [0, 360), so a quarter step below 0 reads 270, not -90.
            Assert.Equal(angle, View.eulerAngles.y, 0.01f);
        }
        // Twenty-five wheel steps each way are enough to reach the ends of the zoom, so only the
        // limited sizes are checked.
        for (int i = 0; i < 25; i++) Player.Play("scroll 1");
        Assert.InRange(Camera.main.orthographicSize, 0.2f, 0.3f);
        for (int i = 0; i < 25; i++) Player.Play("scroll -1");
        Assert.InRange(Camera.main.orthographicSize, 1.15f, 1.25f);
    }

    [Fact]
    public void GameOverSavesANewBestUnderANameAndALowerScoreOnceAsMrLoser()
    {
        // Saved values live in a static dictionary for the whole run, so scores saved by earlier
        // tests are cleared first.
        PlayerPrefs.DeleteAll();
        StartGame(8);
        At("click", Shifter.transform.position);
        int best = (int)GameManager.instance.score;
        // Seventy seconds outlasts the level clock, which the HUD shows at 0:59 just after the
        // start.
        Assert.Contains("new best! your name: []", Player.Play("wait 70"));
        Player.Play("submit");
        Assert.Equal("namehere", UIManager.instance.usernameUI.GetComponent<Animator>().state);
        // An empty name keeps the name panel open and saves nothing.
        Assert.Equal("", PlayerPrefs.GetString("highscores"));
        Player.Play("type Ann");
        Player.Play("submit");
        Assert.Contains($"Level 1  best {best}", Player.Play("wait 1.1"));
        // The second game scores 0, which is below the best, so it is saved once under the fixed
        // name Mr Loser. Entries are stored one per line, highest first.
        Assert.Contains($"best {best}  press any key", Player.Play("wait 62"));
        Assert.Equal($"{best} Ann\n0 Mr Loser", PlayerPrefs.GetString("highscores"));
        Player.Play("key Space");
        Assert.Contains("Level 1", Player.Play("wait 1.1"));
        Assert.False(GameManager.instance.gameover);
    }

    [Fact]
    public void EscapePausesWithTheGunSilentAndSpaceThenGoesBackToTheMenu()
    {
        StartGame(9);
        Player.Play("key Escape");
        // While paused, a click on a lone citizen must neither close the pause panel nor kill
        // anyone.
        string screen = At("click", Alone(c => true).transform.position);
        Assert.Contains("panels: pause", screen);
        Assert.DoesNotContain("dead", screen);
        float left = GameManager.instance.timeLeft;
        Player.Play("wait 2");
        // The clock stays frozen through 2 s of paused frames.
        Assert.Equal(left, GameManager.instance.timeLeft);
        Player.Play("key Escape");
        Assert.Contains("panels: game", Player.Play("wait 0.1"));
        Assert.True(GameManager.instance.timeLeft < left);
        Player.Play("key Escape");
        Assert.StartsWith("main menu", Player.Play("key Space"));
        Player.Play("key A");
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void TheHudShowsTimeScoreLevelAndANewTipEveryFiveSeconds()
    {
        StartGame(7);
        Assert.Contains("time 0:59  score 0  Level 1", Player.Screen());
        var tips = new HashSet<string>();
        // Keeps the text after "Tip: " up to the end of its line, sampled every 5 s over 30 s.
        for (int i = 0; i < 6; i++) tips.Add(Player.Play("wait 5").Split("Tip: ")[1].Split('\n')[0]);
        GameManager.instance.timeLeft = 65.5f;
        // The clock reads minutes and two-digit seconds, so 65.48 after one frame shows 1:05.
        Assert.Contains("time 1:05", Player.Play("wait 0.02"));
        GameManager.instance.timeLeft = 9.5f;
        Assert.Contains("time 0:09", Player.Play("wait 0.02"));
        Assert.True(tips.Count > 2);
    }
}
