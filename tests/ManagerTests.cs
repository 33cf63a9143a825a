using System.Linq;
using UnityEngine;
using Xunit;

// UnityEngine.Random is one generator for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ManagerTests
{
    static Table NewTable(bool prevention)
    {
        // Seeded before the Table is built so every draw from construction on repeats in each run.
        Random.InitState(7);
        var table = new Table();
        table.prevention.isOn = prevention;
        return table;
    }

    // Runs the frames for the given game time and counts each diner's meals.
    static int[] Meals(Table table, float seconds)
    {
        var meals = new int[5];
        var eating = new bool[5];
        // Time is frames times 0.02, so 30 s is exactly 1500 frames.
        for (float end = table.engine.time + seconds; table.engine.time < end;)
        {
            table.engine.Frame();
            for (int i = 0; i < 5; i++)
            {
                // A meal counts on the frame eating starts, not on every frame it lasts.
                if (table.Eating(i) && !eating[i]) meals[i]++;
                eating[i] = table.Eating(i);
            }
        }
        return meals;
    }

    static void RunToDeadlock(Table table)
    {
        while (!table.deadlockText.enabled && table.engine.time < 300f) table.engine.Frame();
        Assert.True(table.deadlockText.enabled);
    }

    [Fact]
    public void StartClearsTheTableThenDinersThinkAndEatWithBothForks()
    {
        var table = NewTable(false);
        Assert.False(table.deadlockText.enabled);
        // 49 frames; with seed 7 nobody has picked up a fork yet.
        Meals(table, 0.98f);
        Assert.All(table.forks, fork => Assert.Equal(Color.white, fork.color));
        Assert.DoesNotContain(true, Enumerable.Range(0, 5).Select(table.Eating));
        while (!Enumerable.Range(0, 5).Any(table.Eating)) table.engine.Frame();
        Assert.True(table.manager.CanEat(Enumerable.Range(0, 5).First(table.Eating)));
    }

    [Fact]
    public void WithoutPreventionTheTableDeadlocksAndTheMessageStays()
    {
        var table = NewTable(false);
        RunToDeadlock(table);
        var forks = table.forks.Select(fork => fork.color).ToArray();
        Assert.DoesNotContain(Color.white, forks);
        // Once deadlocked, 1500 more frames give no meal and leave every fork where it was.
        Assert.Equal(0, Meals(table, 30f).Sum());
        Assert.True(table.deadlockText.enabled);
        Assert.Equal(forks, table.forks.Select(fork => fork.color));
    }

    [Fact]
    public void WithPreventionTheTableNeverDeadlocksAndEveryDinerEats()
    {
        var table = NewTable(true);
        var meals = Meals(table, 1000f);
        Assert.False(table.deadlockText.enabled);
        Assert.All(meals, count => Assert.True(count > 0));
    }

    [Fact]
    public void TheSpeedSliderSetsThePace()
    {
        var slow = NewTable(true);
        slow.speed.value = 0.5f;
        var fast = NewTable(true);
        fast.speed.value = 5f;
        // The paces differ tenfold; asking only for fourfold leaves room for the random think and
        // eat times.
        Assert.True(Meals(fast, 200f).Sum() > 4 * Meals(slow, 200f).Sum());
    }

    [Fact]
    public void ResetClearsTheTableAndTheDinersGoOn()
    {
        var table = NewTable(false);
        while (!Enumerable.Range(0, 5).Any(table.Eating)) table.engine.Frame();
        // Spoils plate 0 so Reset must restore every plate colour, not only the forks.
        table.plates[0].color = Color.white;
        table.manager.Reset();
        Assert.Equal(new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta }, table.plates.Select(plate => plate.color));
        Assert.All(table.forks, fork => Assert.Equal(Color.white, fork.color));
        Assert.DoesNotContain(true, Enumerable.Range(0, 5).Select(table.Eating));
        RunToDeadlock(table);
        table.manager.Reset();
        Assert.False(table.deadlockText.enabled);
        Assert.True(Meals(table, 30f).Sum() > 0);
    }

    [Fact]
    public void UpdateShowsTheMessageOnlyForTheTwoDeadlockPatterns()
    {
        var table = NewTable(false);
        // Sets all five forks, then one frame so Update judges exactly this pattern.
        void Lay(params Color[] colours)
        {
            for (int i = 0; i < 5; i++) table.forks[i].color = colours[i];
            table.engine.Frame();
        }
        // Diners 0 and 2 hold both their forks and diner 4 one, so someone can still eat.
        Lay(Color.red, Color.red, Color.green, Color.green, Color.magenta);
        Assert.False(table.deadlockText.enabled);
        // Diner i's left fork is fork (i+1)%5, so here every diner holds only the left fork.
        Lay(Color.magenta, Color.red, Color.blue, Color.green, Color.yellow);
        Assert.True(table.deadlockText.enabled);
        // Reset clears the message, so the next assert shows the all-right pattern raises it anew.
        table.manager.Reset();
        // Every diner holds only the right fork, fork i.
        Lay(Color.red, Color.blue, Color.green, Color.yellow, Color.magenta);
        Assert.True(table.deadlockText.enabled);
    }

    [Fact]
    public void OnlyAFreeForkIsTakenAndOnlyItsHolderPutsItDown()
    {
        var table = NewTable(false);
        var manager = table.manager;
        Assert.True(manager.PickupFork(0, "Left"));
        Assert.Equal(Color.red, table.forks[1].color);
        // Fork 1 is diner 0's left and diner 1's right, so diner 1 cannot take it.
        Assert.False(manager.PickupFork(1, "Right"));
        Assert.False(manager.PickupFork(0, "Left"));
        Assert.False(manager.PutdownFork(1, "Right"));
        Assert.Equal(Color.red, table.forks[1].color);
        Assert.False(manager.CanEat(0));
        Assert.True(manager.PickupFork(0, "Right"));
        Assert.True(manager.CanEat(0));
        Assert.True(manager.PutdownFork(0, "Left"));
        Assert.Equal(Color.white, table.forks[1].color);
    }

    [Fact]
    public void DinerFoursLeftForkIsForkZero()
    {
        var table = NewTable(false);
        var manager = table.manager;
        Assert.True(manager.PickupFork(4, "Left"));
        Assert.True(manager.PickupFork(4, "Right"));
        Assert.Equal(new[] { Color.magenta, Color.white, Color.white, Color.white, Color.magenta }, table.forks.Select(fork => fork.color));
        Assert.True(manager.CanEat(4));
        Assert.True(manager.PutdownFork(4, "Left"));
        Assert.Equal(Color.white, table.forks[0].color);
    }

    [Fact]
    public void IdsOutsideZeroToFourTouchNoFork()
    {
        var table = NewTable(false);
        var manager = table.manager;
        // Only the forks are checked here; the result for id 5 is left unasserted.
        manager.PickupFork(5, "Left");
        Assert.All(table.forks, fork => Assert.Equal(Color.white, fork.color));
        Assert.True(manager.PickupFork(0, "Right"));
        Assert.False(manager.PutdownFork(-1, "Right"));
        Assert.False(manager.CanEat(5));
        Assert.Equal(Color.red, table.forks[0].color);
    }
}
