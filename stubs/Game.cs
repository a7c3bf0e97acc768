// Stand-in for the game's own classes, which no registry serves: plain fields holding what the
// plugin reads and the example and the tests set. The game itself is not rebuilt.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

public class RegionGate
{
    public class GateRequirement
    {
        public string value;

        public GateRequirement(string value)
        {
            this.value = value;
        }
    }

    public Room room;
    public bool letThroughDir;
    public bool unlocked;
    public GateRequirement[] karmaRequirements;

    // Not the game's rule: the plugin's detour replaces it.
    public bool MeetRequirement
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return unlocked;
        }
    }
}

public class SlugcatStats
{
    public class Name
    {
        public static readonly Name White = new Name("White");
        public static readonly Name Yellow = new Name("Yellow");
        public static readonly Name Red = new Name("Red");
        public string value;

        public Name(string value)
        {
            this.value = value;
        }
    }

    public Name name;
}

public static class ModManager
{
    public static bool MSC;
    public static bool Expedition;
    public static bool CoopAvailable;
}

public class RainWorld
{
    public bool ExpeditionMode;
}

public class RainWorldGame
{
    public List<AbstractCreature> Players = new List<AbstractCreature>();
    /// <summary>
    /// This is typed object here, where the game declares a GameSession, so reading saveState needs
    /// a cast to StoryGameSession in both.
    /// </summary>
    public object session;
    public RainWorld rainWorld;
    public SlugcatStats.Name StoryCharacter;
    public RoomCamera[] cameras;

    public List<AbstractCreature> AlivePlayers
    {
        get
        {
            return Players.FindAll(p => p.realizedCreature == null || !p.realizedCreature.dead);
        }
    }

    public AbstractCreature FirstAlivePlayer
    {
        get
        {
            return AlivePlayers.FirstOrDefault();
        }
    }
}

public class StoryGameSession
{
    public SaveState saveState;
}

public class SaveState
{
    public bool hasRobo;
    public DeathPersistentSaveData deathPersistentSaveData;
}

public class DeathPersistentSaveData
{
    public int karma;
    public bool theMark;
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
}

public class World
{
    public RainWorldGame game;
    public Region region;
}

public class Region
{
    public string name;
}

public class AbstractRoom
{
    public string name;
}

public class AbstractCreature
{
    public Creature realizedCreature;
    public int karmicPotential;
    public World world;
}

public class PhysicalObject
{
}

public class BodyChunk
{
    public PhysicalObject owner;
}

public class Creature : PhysicalObject
{
    public class Grasp
    {
        public BodyChunk grabbedChunk;
    }

    public bool dead;
    public Grasp[] grasps;
    public AbstractCreature abstractCreature;
    public Room room;
}

public class Player : Creature
{
    public int Karma;
    public int KarmaCap;
    public SlugcatStats.Name SlugCatClass;
    public SlugcatStats slugcatStats;
    public object AI;

    // Not the game's update: the plugin's hook runs around it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update(bool eu)
    {
    }
}

public class Scavenger : Creature
{
}

public class RoomCamera
{
    public HUD.HUD hud;
}

namespace HUD
{
    public class HUD
    {
        public KarmaMeter karmaMeter;
    }

    public class KarmaMeter
    {
        public int forceVisibleCounter;
        public RWCustom.IntVector2 displayKarma;
        public FSprite karmaSprite;
        public bool dropFlash;

        public void ClearScavengerFlash()
        {
            dropFlash = false;
        }

        public void DropScavengerFlash()
        {
            dropFlash = true;
        }

        public static string KarmaSymbolSprite(bool small, RWCustom.IntVector2 k)
        {
            return (small ? "smallKarma" : "karma") + k.x + "-" + k.y;
        }
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Rivulet = new SlugcatStats.Name("Rivulet");
            public static readonly SlugcatStats.Name Artificer = new SlugcatStats.Name("Artificer");
            public static readonly SlugcatStats.Name Saint = new SlugcatStats.Name("Saint");
            public static readonly SlugcatStats.Name Gourmand = new SlugcatStats.Name("Gourmand");
            public static readonly SlugcatStats.Name Spear = new SlugcatStats.Name("Spear");
        }

        public static class GateRequirement
        {
            public static readonly RegionGate.GateRequirement RoboLock = new RegionGate.GateRequirement("RoboLock");
        }
    }
}

namespace Expedition
{
    public static class ExpeditionData
    {
        public static SlugcatStats.Name slugcatPlayer;
    }
}
