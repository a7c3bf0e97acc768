// Loads the plugin as the BepInEx loader does, then plays the game's part.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;

var requirement = args.Length > 0 ? args[0] : "6";
var savedKarma = args.Length > 1 ? int.Parse(args[1]) : 2;
var potential = args.Length > 2 ? int.Parse(args[2]) : 3;

// First throws if the assembly has no type carrying BepInPlugin. Activator also needs a public
// parameterless constructor on that type.
var pluginType = Assembly.Load("KarmicPotentialForAll").GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
var info = pluginType.GetCustomAttribute<BepInPlugin>();
// GetMethod with no binding flags finds only a public OnEnable. This call installs the plugin's
// hooks, so it must come before any gate check or Update below.
pluginType.GetMethod("OnEnable").Invoke(Activator.CreateInstance(pluginType), null);
Console.WriteLine($"loaded {info.GUID} ({info.Name} {info.Version})");

// With MSC off, the plugin ignores the held scavenger, as the tests check.
ModManager.MSC = true;
var saveState = new SaveState { deathPersistentSaveData = new DeathPersistentSaveData { karma = savedKarma } };
var game = new RainWorldGame { session = new StoryGameSession { saveState = saveState }, rainWorld = new RainWorld(), StoryCharacter = SlugcatStats.Name.White };
var meter = new HUD.KarmaMeter { karmaSprite = new FSprite() };
game.cameras = new[] { new RoomCamera { hud = new HUD.HUD { karmaMeter = meter } } };
var world = new World { game = game, region = new Region { name = "SU" } };
var room = new Room { game = game, world = world, abstractRoom = new AbstractRoom { name = "GATE_SU_HI" } };
var player = new Player { room = room, Karma = savedKarma, KarmaCap = 4, SlugCatClass = SlugcatStats.Name.White, grasps = new Creature.Grasp[1] };
player.slugcatStats = new SlugcatStats { name = SlugcatStats.Name.White };
player.abstractCreature = new AbstractCreature { realizedCreature = player, world = world };
game.Players.Add(player.abstractCreature);
// The scavenger must be dead, because a living one leaves the meter alone.
var scavenger = new Scavenger { dead = true };
scavenger.abstractCreature = new AbstractCreature { realizedCreature = scavenger, karmicPotential = potential, world = world };
var gate = new RegionGate { room = room, letThroughDir = true, karmaRequirements = new[] { new RegionGate.GateRequirement(requirement) } };

Console.WriteLine($"gate empty-handed: {(gate.MeetRequirement ? "open" : "shut")}");
player.grasps[0] = new Creature.Grasp { grabbedChunk = new BodyChunk { owner = scavenger } };
Console.WriteLine($"gate holding the scavenger: {(gate.MeetRequirement ? "open" : "shut")}");
// The hooked update shows saved karma plus potential on the meter, capped at 9, so the defaults
// give 2 + 3 = 5/5.
player.Update(false);
Console.WriteLine($"meter while holding: {meter.displayKarma.x}/{meter.displayKarma.y}, counter {meter.forceVisibleCounter}, sprite {meter.karmaSprite.element.name}");
player.grasps[0] = null;
// With nothing held, the meter goes back to the player's Karma over KarmaCap, 2/4 with the
// defaults, and the drop flash is set.
player.Update(false);
Console.WriteLine($"meter after letting go: {meter.displayKarma.x}/{meter.displayKarma.y}, drop flash {meter.dropFlash}");
