/*
 * Loads the plugin once, as the loader does, and then checks its two hooks with xUnit: the gate
 * check that replaces RegionGate.MeetRequirement and the karma meter preview that runs around
 * Player.Update. The constructor builds a fresh world for each test. It has a White player in room
 * GATE_SU_HI of region SU, saved karma 2, a dead scavenger with karmic potential 3, and a gate
 * needing 6, and each test changes only what it checks. Hold puts the scavenger in the player's
 * second grasp. Require sets the gate's first requirement and keeps a second one of 1 behind it.
 */
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using Xunit;

// The hooks and ModManager are process-wide, so every test stays in this one class and runs in turn.
public class PluginTests
{
    /// <summary>
    /// Set once by the static constructor and shared by every test instance.
    /// </summary>
    static readonly BepInPlugin info;
    /// <summary>
    /// The tests edit saved karma, hasRobo and theMark through this field, because the gate and the
    /// meter read them from the session.
    /// </summary>
    readonly StoryGameSession session = new StoryGameSession { saveState = new SaveState { deathPersistentSaveData = new DeathPersistentSaveData { karma = 2 } } };
    readonly HUD.KarmaMeter meter = new HUD.KarmaMeter { karmaSprite = new FSprite() };
    readonly RainWorldGame game;
    readonly RegionGate gate;
    readonly Player player;
    readonly Scavenger scavenger = new Scavenger { dead = true };

    // As the loader does: the class found by its attribute, created, and OnEnable called once.
    static PluginTests()
    {
        var type = Assembly.Load("KarmicPotentialForAll").GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
        info = type.GetCustomAttribute<BepInPlugin>();
        type.GetMethod("OnEnable").Invoke(Activator.CreateInstance(type), null);
    }

    public PluginTests()
    {
        // The theories change these process-wide flags, so each new instance resets them before
        // building its world.
        ModManager.MSC = true;
        ModManager.Expedition = ModManager.CoopAvailable = false;
        game = new RainWorldGame { session = session, rainWorld = new RainWorld(), StoryCharacter = SlugcatStats.Name.White };
        game.cameras = new[] { new RoomCamera { hud = new HUD.HUD { karmaMeter = meter } } };
        var world = new World { game = game, region = new Region { name = "SU" } };
        var room = new Room { game = game, world = world, abstractRoom = new AbstractRoom { name = "GATE_SU_HI" } };
        // Two grasp slots, with Hold filling the second, so the plugin has to look past an empty
        // first slot to find the scavenger.
        player = new Player { room = room, KarmaCap = 4, SlugCatClass = SlugcatStats.Name.White, slugcatStats = new SlugcatStats { name = SlugcatStats.Name.White }, grasps = new Creature.Grasp[2] };
        player.abstractCreature = new AbstractCreature { realizedCreature = player, world = world };
        game.Players.Add(player.abstractCreature);
        scavenger.abstractCreature = new AbstractCreature { realizedCreature = scavenger, karmicPotential = 3, world = world };
        gate = new RegionGate { room = room, letThroughDir = true };
        Require(new RegionGate.GateRequirement("6"));
    }

    void Require(RegionGate.GateRequirement requirement)
    {
        // Only the first entry ever changes, and changing it from 6 to 7 flips the result, so with
        // letThroughDir true the first entry decides.
        gate.karmaRequirements = new[] { requirement, new RegionGate.GateRequirement("1") };
    }

    void Hold()
    {
        player.grasps[1] = new Creature.Grasp { grabbedChunk = new BodyChunk { owner = scavenger } };
    }

    [Fact]
    public void TheLoadedPluginDecidesTheGateAndShutsItWithNoPlayers()
    {
        Assert.Equal("ixteto.karmicpotentialforall", info.GUID);
        // The gate stays shut even though unlocked is true and co-op is on. The player has no
        // realized creature, and then no players at all.
        gate.unlocked = true;
        ModManager.CoopAvailable = true;
        player.abstractCreature.realizedCreature = null;
        Assert.False(gate.MeetRequirement);
        game.Players.Clear();
        Assert.False(gate.MeetRequirement);
    }

    [Fact]
    public void HeldScavengerPotentialAddsToSavedKarmaAtTheGate()
    {
        // Saved karma 2 plus potential 3 opens a gate needing 6 but not one needing 7.
        Hold();
        Assert.True(gate.MeetRequirement);
        Require(new RegionGate.GateRequirement("7"));
        Assert.False(gate.MeetRequirement);
    }

    [Fact]
    public void HoldingADeadScavengerPreviewsOnTheMeterAndLettingGoFlashes()
    {
        session.saveState.deathPersistentSaveData.karma = 4;
        // Karma is set apart from the saved 4 so the test can tell which one is used. Holding
        // shows 4 + 3 = 7/7 with counter 40 and the small 7-7 symbol. Letting go shows Karma over
        // KarmaCap, 2/4.
        player.Karma = 2;
        Hold();
        player.Update(false);
        Assert.Equal((7, 7), (meter.displayKarma.x, meter.displayKarma.y));
        Assert.Equal(40, meter.forceVisibleCounter);
        Assert.Equal(HUD.KarmaMeter.KarmaSymbolSprite(true, new RWCustom.IntVector2(7, 7)), meter.karmaSprite.element.name);
        player.grasps[1] = null;
        player.Update(false);
        Assert.True(meter.dropFlash);
        Assert.Equal((2, 4), (meter.displayKarma.x, meter.displayKarma.y));
    }

    [Fact]
    public void TheMeterPreviewStopsAtNine()
    {
        // 8 + 3 = 11 is shown as 9/9.
        session.saveState.deathPersistentSaveData.karma = 8;
        Hold();
        player.Update(false);
        Assert.Equal((9, 9), (meter.displayKarma.x, meter.displayKarma.y));
    }

    [Fact]
    public void ARequirementThatIsNoNumberOpensOnlyWhenUnlocked()
    {
        // A requirement that holds no number ignores the scavenger, and the gate's answer then
        // follows unlocked.
        Require(new RegionGate.GateRequirement(""));
        Hold();
        Assert.False(gate.MeetRequirement);
        gate.unlocked = true;
        Assert.True(gate.MeetRequirement);
    }

    [Theory]
    [InlineData("SU", true, true, true)]
    [InlineData("SL", true, true, false)]
    [InlineData("MS", true, true, false)]
    [InlineData("DM", true, true, false)]
    [InlineData("SU", false, true, false)]
    [InlineData("SU", true, false, false)]
    public void RoboLockOpensWithTheRobotAndTheMarkOutsideThreeRegions(string region, bool hasRobo, bool theMark, bool open)
    {
        // Per the rows, the gate opens only in SU with both the robot and the mark. SL, MS and DM
        // stay shut even with both, and losing either one shuts SU.
        Require(MoreSlugcats.MoreSlugcatsEnums.GateRequirement.RoboLock);
        gate.room.world.region.name = region;
        session.saveState.hasRobo = hasRobo;
        session.saveState.deathPersistentSaveData.theMark = theMark;
        Assert.Equal(open, gate.MeetRequirement);
    }

    [Theory]
    [InlineData(true, "UW", "UW_LC01", true)]
    [InlineData(false, "UW", "UW_LC01", false)]
    [InlineData(true, "SU", "UW_LC01", false)]
    [InlineData(true, "UW", "UW_C02", false)]
    public void ExpeditionLetsTheArtificerThroughTheRoboLockFromAnLcRoom(bool artificer, string region, string roomName, bool open)
    {
        // hasRobo and theMark stay false here. Only the Artificer in UW, at room UW_LC01, opens.
        // Another slugcat, region SU or room UW_C02 each keep it shut.
        ModManager.Expedition = game.rainWorld.ExpeditionMode = true;
        Expedition.ExpeditionData.slugcatPlayer = artificer ? MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer : SlugcatStats.Name.White;
        Require(MoreSlugcats.MoreSlugcatsEnums.GateRequirement.RoboLock);
        gate.room.world.region.name = region;
        gate.room.abstractRoom.name = roomName;
        Assert.Equal(open, gate.MeetRequirement);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void ASlugcatOffTheListOrMscOffIgnoresTheScavenger(bool msc, bool listed)
    {
        ModManager.MSC = msc;
        // One row turns MSC off with White, and the other keeps MSC on with a slugcat named Inv.
        // In both, neither the gate nor the meter reacts to the held scavenger.
        player.SlugCatClass = player.slugcatStats.name = listed ? SlugcatStats.Name.White : new SlugcatStats.Name("Inv");
        Hold();
        player.Update(false);
        Assert.False(gate.MeetRequirement);
        Assert.Equal(0, meter.forceVisibleCounter);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void ALivingScavengerOrAPlayerWithAnAiLeavesTheMeterAlone(bool dead, bool withAI)
    {
        // The rows are a living scavenger with no AI, and a dead one held by a player whose AI is
        // set. Both leave the counter at 0.
        scavenger.dead = dead;
        player.AI = withAI ? new object() : null;
        Hold();
        player.Update(false);
        Assert.Equal(0, meter.forceVisibleCounter);
    }
}
