/*
 * Runs the game the way a player would and checks the printed screen. Commands go through
 * Program.Run ("button", "click", "rclick", "wait", "key"), and tests also inspect scene
 * components found with Object.FindObjectsOfType. The engine's state is shared, so each scene test
 * begins with Play, which calls Program.Start and presses Play. Two tests build Faction and
 * BuildQueue objects directly with no scene. EnemyProjects steps Engine.Frame itself to watch the
 * enemy's build queue frame by frame. One test reads the private Game field unitsFactory by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the example does: typed commands, frames and the printed screen.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Returns the screen printed after Play is pressed on the menu that Program.Start shows.
    /// </summary>
    private static string Play()
    {
        Program.Start();
        return Program.Run("button Play");
    }

    /// <summary>
    /// First throws InvalidOperationException once the faction has no officer, because a destroyed
    /// object leaves Engine.objects and FindObjectsOfType no longer returns it.
    /// </summary>
    private static Officer Army(int factionId) => Object.FindObjectsOfType<Officer>().First(o => o.FactionId == factionId);

    /// <summary>
    /// This also throws once the faction's main base has been destroyed, which is why the win test
    /// reads the enemy faction before attacking.
    /// </summary>
    private static Base MainBase(int factionId) => Object.FindObjectsOfType<Base>().First(b => b.FactionId == factionId && b.IsMainBase);

    /// <summary>
    /// Single throws if no control point has the name or if two do.
    /// </summary>
    private static ControlPoint Point(string name) => Object.FindObjectsOfType<ControlPoint>().Single(p => p.name == name);

    /// <summary>
    /// The split is on '\n' only, so exact line comparisons such as the ControlPanel and Army
    /// checks rely on the screen having no '\r'.
    /// </summary>
    private static string[] Lines(string screen) => screen.Split('\n');

    [Fact]
    public void PlayButtonLoadsTheGameWithBothSides()
    {
        Assert.Contains("Play (0.0, 0.0, 0.0): [Play]", Program.Start());
        var screen = Program.Run("button Play");
        Assert.Contains("Status (0.0, 0.0, 0.0): 50", screen);
        Assert.Contains("Main Base (-4.0, 0.0, -4.0)", screen);
        Assert.Contains("Main Base (4.0, 0.0, 4.0)", screen);
        // Each side starts with one army of 20 lives, so exactly two such lines are expected.
        Assert.Equal(2, Lines(screen).Count(line => line.StartsWith("Army (") && line.EndsWith(": 20")));
    }

    [Fact]
    public void ClicksSelectAnArmyABaseAFreePointOrNothing()
    {
        Play();
        Program.Run("wait 2");
        var screen = Program.Run("click -3 -3");
        Assert.Contains("ControlPanel (0.0, 0.0, 0.0): Player Army | Lives 20", screen);
        Assert.Contains("Button (0.0, 0.0, 0.0): [Tank (10)]", screen);
        Assert.Contains("Selection (-3.0, 0.0, -3.0)", screen);
        // Every vertex's distance from the mesh origin is measured, so the ring is expected to
        // reach from the army's Radius out to its FireRange around the army's own position.
        var ring = Object.FindObjectsOfType<FireRangeView>().Single().GetComponent<MeshFilter>().mesh.vertices.Select(v => v.magnitude).ToList();
        Assert.Equal(Army(0).Radius, ring.Min(), 3);
        Assert.Equal(Army(0).FireRange, ring.Max(), 3);

        // Selecting the base replaces the army selection, so the fire range view must be gone.
        screen = Program.Run("click -4 -4");
        Assert.Contains("Player Base | Lives 60", screen);
        Assert.Contains("[Army (30)]", screen);
        Assert.DoesNotContain("FireRange", screen);

        // (-4, 4) is Point A, a control point with no base, so only the Outpost project is
        // offered.
        screen = Program.Run("click -4 4");
        Assert.Contains("[Outpost (20)]", screen);
        Assert.Contains("Selection (-4.0, 0.0, 4.0)", screen);

        // Clicking empty ground clears everything: no button labels, no selection marker and a
        // ControlPanel line with no text after it.
        screen = Program.Run("click 0 0");
        Assert.DoesNotContain("[", screen);
        Assert.DoesNotContain("Selection", screen);
        Assert.Contains("ControlPanel (0.0, 0.0, 0.0)", Lines(screen));
    }

    [Fact]
    public void TankProjectIsPaidQueuedAndAddsATank()
    {
        Play();
        Program.Run("wait 2");
        Program.Run("click -3 -3");
        // The balance is read before the press so that exactly the Tank's cost of 10 must be taken
        // at once, before the Tank is built.
        var resources = MainBase(0).Faction.ResourceUnitCount;
        Assert.Contains("Tank -> (", Program.Run("button Tank"));
        Assert.Equal(resources - 10, MainBase(0).Faction.ResourceUnitCount);
        var screen = Program.Run("wait 5");
        // Within 5 seconds the Tank is done and the army's lives go from 20 to 30.
        Assert.Contains("Army (-3.0, 0.0, -3.0): 30", screen);
        Assert.Contains("Player Army | Lives 30", screen);
    }

    [Fact]
    public void StatusShowsResourcesProgressAndTheQueueCollapsed()
    {
        Play();
        Program.Run("wait 2");
        Program.Run("click -3 -3");
        var screen = string.Empty;
        for (var i = 0; i < 6; i++)
        {
            // Only the screen after the sixth press is checked.
            screen = Program.Run("button Tank");
        }

        // About 53 pays for five Tanks: one is building, four wait and the sixth is not queued.
        Assert.Matches(@"Status \(0\.0, 0\.0, 0\.0\): \d \|  \| Tank -> \(\d+%\) \| Tank \(4\) - \(0%\)\n", screen);
    }

    [Fact]
    public void ArmyProjectCreatesAnArmyBesideTheBase()
    {
        Play();
        Program.Run("click -4 -4");
        Program.Run("button Army");
        var screen = Program.Run("wait 12");
        // The new army ends up at (-3, -3), the same spot as the existing player army, so two
        // identical lines are expected.
        Assert.Equal(2, Lines(screen).Count(line => line == "Army (-3.0, 0.0, -3.0): 20"));
    }

    [Fact]
    public void OutpostProjectSendsAnAssemblerThatFoundsAnOutpost()
    {
        Play();
        Program.Run("click -4 4");
        Program.Run("button Outpost");
        // After 11 seconds the assembler is on its way; 10 seconds later it has founded the
        // outpost at Point A and is gone.
        Assert.Contains("Outpost Assembler", Program.Run("wait 11"));
        var screen = Program.Run("wait 10");
        Assert.Contains("Outpost (-4.0, 0.0, 4.0)", screen);
        Assert.DoesNotContain("Outpost Assembler", screen);
        Assert.Equal(0, Point("Point A").Base.FactionId);

        // The assembler still comes once the base it starts at has fallen.
        Program.Run("click 4 -2");
        // (4, -2) is another free point; destroying the main base right after ordering checks that
        // the assembler is still created.
        Program.Run("button Outpost");
        Object.Destroy(MainBase(0).gameObject);
        Program.Run("wait 11");
        Assert.Contains(Object.FindObjectsOfType<OutpostAssemblyUnit>(), unit => unit.Faction.ID == 0);
    }

    [Fact]
    public void RightClickMovesOnlyThePlayersSelectedArmy()
    {
        Play();
        Program.Run("wait 2");
        Program.Run("click 3 3");
        Program.Run("rclick 0 0");
        Program.Run("click -4 -4");
        Program.Run("rclick 0 0");
        var screen = Program.Run("wait 1");
        Assert.Contains("Army (3.0, 0.0, 3.0): 20", screen);
        Assert.Contains("Army (-3.0, 0.0, -3.0): 20", screen);

        Program.Run("click -3 -3");
        Program.Run("rclick -1 -3");
        Assert.Contains("Army (-1.0, 0.0, -3.0): 20", Program.Run("wait 2"));
        // Moving 2 units along +x leaves the army facing +x, a yaw of 90 degrees in Unity's
        // convention.
        Assert.Equal(90f, Army(0).transform.eulerAngles.y, 3);
    }

    [Fact]
    public void BasesAddIncomeOverTime()
    {
        Play();
        var resources = MainBase(0).Faction.ResourceUnitCount;
        Program.Run("wait 3");
        // Three seconds bring exactly 3 more resource units to the player here.
        Assert.Equal(resources + 3, MainBase(0).Faction.ResourceUnitCount);
    }

    [Fact]
    public void FactionPaysFirstAllowsAnExactBalanceAndQueuesNothingWhenShort()
    {
        // No scene is needed: the faction and project are built directly.
        var faction = new Faction("Test", 0, Color.green);
        var project = new BuildProject(1f, "Tank", "Tank", id => { });
        faction.AddResources(10);
        // A cost of 11 against a balance of 10 is refused, leaving both the balance and the queue
        // unchanged; the exact balance of 10 is accepted and leaves 0.
        Assert.False(faction.BuildProject(project, 11));
        Assert.Equal(10, faction.ResourceUnitCount);
        Assert.Empty(faction.BuildQueue.Queue);
        Assert.True(faction.BuildProject(project, 10));
        Assert.Equal(0, faction.ResourceUnitCount);
        Assert.Same(project, faction.BuildQueue.Queue.Single());
    }

    [Fact]
    public void BuildQueueBuildsInOrderAndAThrowingProjectDoesNotBlockIt()
    {
        var queue = new BuildQueue();
        var built = new List<string>();
        // A takes 2 seconds and throws when finished; B takes 1 second and passes its second
        // argument, "b", to the callback.
        queue.Add(new BuildProject(2f, "A", "a", id => throw new InvalidOperationException()));
        queue.Add(new BuildProject(1f, "B", "b", built.Add));
        queue.Build(0.5f);
        Assert.Equal("A", queue.CurrentProject.ID);
        // After 0.5 of A's 2 seconds, BuildTime reads 1 - 0.5 / 2 = 0.75.
        Assert.Equal(0.75f, queue.BuildTime, 3);
        Assert.Equal("B", queue.Queue.Single().ID);
        // The extra 1.5 seconds finish A; its exception reaches the caller, yet A is already off
        // the queue and B has not started.
        Assert.Throws<InvalidOperationException>(() => queue.Build(1.5f));
        Assert.Null(queue.CurrentProject);
        queue.Build(0.5f);
        // B now starts, and 0.5 of its 1 second gives 1 - 0.5 / 1 = 0.5.
        Assert.Equal(0.5f, queue.BuildTime, 3);
        queue.Build(0.5f);
        Assert.Equal(new[] { "b" }, built);
        Assert.Null(queue.CurrentProject);
    }

    [Fact]
    public void FinishingAProjectWithNoUnitBlueprintThrows()
    {
        Play();
        // An ID with no unit blueprint, such as "Jet", throws NullReferenceException.
        Assert.Throws<NullReferenceException>(() => Army(0).FinishProject("Jet"));
    }

    [Fact]
    public void ArmyLeftUnderEnemyFireIsHitAndLost()
    {
        Play();
        Program.Run("wait 2");
        Program.Run("click -3 -3");
        Program.Run("rclick 4 4");
        // Every screen is kept, because the "-3" damage effect may show on any frame before the
        // army is lost.
        var screens = Enumerable.Range(0, 20).Select(i => Program.Run("wait 1")).ToList();
        Assert.Contains(screens, screen => Lines(screen).Any(line => line.StartsWith("TextEffect (") && line.EndsWith(": -3")));
        Assert.DoesNotContain(Object.FindObjectsOfType<Officer>(), officer => officer.FactionId == 0);
        // Losing the selected army leaves the ControlPanel line empty.
        Assert.Contains("ControlPanel (0.0, 0.0, 0.0)", Lines(screens.Last()));
    }

    [Fact]
    public void EnemyMainBaseFallsToTanksAndTheWinScreenLeadsToTheMenu()
    {
        Play();
        Program.Run("wait 2");
        Program.Run("click -3 -3");
        for (var i = 0; i < 5; i++)
        {
            Program.Run("button Tank");
        }

        // Each Tank took under 5 seconds in the Tank test, so 25 seconds cover all five queued
        // here.
        Program.Run("wait 25");
        var enemy = MainBase(1).Faction;
        Program.Run("rclick 4 4");
        var screen = Program.Run("wait 25");
        Assert.DoesNotContain("Main Base (4.0, 0.0, 4.0)", screen);
        Assert.Contains("Enemy Point (4.0, 0.0, 4.0)", screen);
        // The operator == treats a destroyed object as null, while Assert.Null would see the
        // reference that is still held.
        Assert.True(Point("Enemy Point").Base == null);
        Assert.DoesNotContain(enemy.Bases, b => b.IsMainBase);
        Assert.Contains("WinUI (0.0, 0.0, 0.0): [You won! Main menu]", screen);
        Assert.DoesNotContain("LoseUI", screen);
        Assert.Contains("[Play]", Program.Run("button You won"));
    }

    [Fact]
    public void LosingTheMainBaseShowsTheLoseScreenThatLeadsToTheMenu()
    {
        Play();
        Object.Destroy(MainBase(0).gameObject);
        // A single 0.1-second frame is enough for the lose screen to appear.
        var screen = Program.Run("wait 0.1");
        Assert.Contains("LoseUI (0.0, 0.0, 0.0): [You lost! Main menu]", screen);
        Assert.DoesNotContain("WinUI", screen);
        Assert.Contains("[Play]", Program.Run("button You lost"));
    }

    [Fact]
    public void EscapeLeavesTheGameAndThenQuits()
    {
        Play();
        // The first Escape returns to the menu without quitting; the second, pressed on the menu,
        // requests the quit.
        Assert.Contains("Play (0.0, 0.0, 0.0): [Play]", Program.Run("key Escape"));
        Assert.False(Engine.QuitRequested);
        Program.Run("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void AnArmyWithoutInitNeitherFiresNorIsHit()
    {
        Play();
        Program.Run("wait 2");
        var game = Object.FindObjectsOfType<Game>().Single();
        // The field is read by name, so renaming unitsFactory breaks this test.
        var factory = (UnitFactory)typeof(Game).GetField("unitsFactory", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
        // The assembler is made straight from the factory, next to the enemy army at (3, 3), and
        // after a second neither side has lost any lives.
        var assembler = factory.CreateOutpostAssembler(MainBase(0).Faction, new Vector3(3, 0, 3), Point("Point A"));
        var screen = Program.Run("wait 1");
        Assert.Equal(10, assembler.GetComponent<Army>().Lives);
        Assert.Contains("Army (3.0, 0.0, 3.0): 20", screen);
        Assert.DoesNotContain("TextEffect", screen);
    }

    /// <summary>
    /// The IDs of the enemy's projects in the order they start, over the given seconds.
    /// </summary>
    private static List<string> EnemyProjects(float seconds)
    {
        // The queue is taken once, before the frames run, from the enemy faction's main base.
        var queue = MainBase(1).Faction.BuildQueue;
        var started = new List<string>();
        BuildProject last = null;
        // Frames are stepped here without printing screens, and a project counts as started when
        // CurrentProject becomes a different instance than the last one recorded.
        for (var time = 0f; time < seconds; time += Program.FrameTime)
        {
            Engine.Frame(Program.FrameTime);
            if (queue.CurrentProject != null && queue.CurrentProject != last)
            {
                last = queue.CurrentProject;
                started.Add(last.ID);
            }
        }

        return started;
    }

    [Fact]
    public void EnemyOpeningBuildsATankAnOutpostAndAnArmyThenAttacks()
    {
        Play();
        // The enemy army's 30 lives show that its first project, a Tank, is done within 12
        // seconds, so the next two started are expected to be Outpost and then Army.
        Assert.Contains("Army (3.0, 0.0, 3.0): 30", Program.Run("wait 12"));
        Assert.Equal(new[] { "Outpost", "Army" }, EnemyProjects(14).Take(2));
        var attacker = Army(1);
        var player = Army(0).transform.position;
        // The attacker's target lies 1.5 units from the player's army, on the side closer to the
        // enemy main base.
        Assert.Equal(1.5f, Vector3.Distance(attacker.TargetPosition, player), 3);
        Assert.True(Vector3.Distance(attacker.TargetPosition, MainBase(1).transform.position) < Vector3.Distance(player, MainBase(1).transform.position));
        var screen = Program.Run("wait 10");
        Assert.Contains("Outpost (4.0, 0.0, -2.0)", screen);
        Assert.Contains(Object.FindObjectsOfType<Officer>(), o => o.FactionId == 1 && o.TargetPosition.x == 5f && o.TargetPosition.z == 5f);
    }

    [Fact]
    public void EnemyCommandsLoopFromStartLoopId()
    {
        Play();
        // Over 90 seconds the first three projects are Tank, Outpost and Army, and at least three
        // later ones are all Tanks.
        var projects = EnemyProjects(90);
        Assert.Equal(new[] { "Tank", "Outpost", "Army" }, projects.Take(3));
        Assert.True(projects.Skip(3).Count() >= 3);
        Assert.All(projects.Skip(3), id => Assert.Equal("Tank", id));

        // With no army left, the attack command writes no error and the list goes on.
        Object.FindObjectsOfType<Officer>().Where(o => o.FactionId == 1).ToList().ForEach(o => Object.Destroy(o.gameObject));
        var standardError = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        try
        {
            Program.Run("wait 5");
        }
        finally
        {
            // Standard error is restored even if the wait throws, so later tests still write to
            // the console.
            Console.SetError(standardError);
        }

        Assert.DoesNotContain("Exception", errors.ToString());
    }
}
