/*
 * Replaces the region gate's requirement check and extends the player update so that, for a fixed
 * list of slugcat classes, a held Scavenger's karmic potential counts toward karma. OnEnable
 * installs both hooks: a MonoMod detour on the MeetRequirement getter and an On.Player.Update
 * handler. The gate detour adds saved karma to the held Scavenger's potential and compares the sum
 * with the gate's requirement string, with robo-lock, unlock and one Expedition case as other ways
 * to pass. The update handler runs the original update first, then rewrites the HUD karma meter to
 * preview the karma a held dead Scavenger would give, or to show the player's own karma again.
 */
using BepInEx; 
using UnityEngine;
using Expedition;

namespace KarmicPotentialForAll;

[BepInPlugin("ixteto.karmicpotentialforall", "KarmicPotentialForAll", "0.1.1")]
internal class KarmicPotentialForAllMod : BaseUnityPlugin
{
    /// <summary>
    /// Binding flags used to find the public instance MeetRequirement property on RegionGate.
    /// </summary>
    System.Reflection.BindingFlags propFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
    /// <summary>
    /// Binding flags used to find this class's replacement method; it must be public and static, or
    /// GetMethod returns null.
    /// </summary>
    System.Reflection.BindingFlags myMethodFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;
    public void OnEnable() 
    {
        // Every read of MeetRequirement now runs RegionGate_get_MeetRequirement, which receives
        // the original getter as orig but never calls it, so the game's own check is not used.
        new MonoMod.RuntimeDetour.Hook(typeof(RegionGate).GetProperty("MeetRequirement", propFlags).GetGetMethod(), typeof(KarmicPotentialForAllMod).GetMethod("RegionGate_get_MeetRequirement", myMethodFlags));
        // Player.Update is hooked separately so the karma meter is refreshed every frame after the
        // game's own update.
        On.Player.Update += PlayerEdit;
    }
    /// <summary>
    /// Delegate matching the original getter, with the gate instance passed as the only argument.
    /// </summary>
    public delegate bool orig_MeetRequirement(RegionGate self);
    /// <summary>
    /// Karma starts as the chosen player's own Karma; for the listed classes, holding any Scavenger
    /// replaces it with saved karma plus that Scavenger's potential. Example: saved karma 2 and
    /// potential 2 give 4, which passes a gate whose requirement is "5".
    /// </summary>
    public static bool RegionGate_get_MeetRequirement(orig_MeetRequirement orig, RegionGate self) 
    {
        var player = self.room.game.FirstAlivePlayer;
        // With no players, no alive player, or co-op on and the first alive player not realized,
        // the gate stays shut.
        if (self.room.game.Players.Count == 0 || player == null || (player.realizedCreature == null && (ModManager.CoopAvailable)))
        {
            return false;
        }
        Player slugPlayer;
        // In co-op the first alive player's body is checked; otherwise the first player in the
        // list is used, alive or not.
        if (ModManager.CoopAvailable && self.room.game.AlivePlayers.Count > 0)
        {
            slugPlayer = player.realizedCreature as Player;
        }
        else
        {
            slugPlayer = self.room.game.Players[0].realizedCreature as Player;
        }
        var karma = slugPlayer.Karma;
        if (ModManager.MSC && (slugPlayer.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Rivulet
            || slugPlayer.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer
            || slugPlayer.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Saint
            || slugPlayer.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Gourmand
            || slugPlayer.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear
            || slugPlayer.SlugCatClass == SlugcatStats.Name.White || slugPlayer.SlugCatClass == SlugcatStats.Name.Yellow || slugPlayer.SlugCatClass == SlugcatStats.Name.Red)
            && slugPlayer.grasps.Length > 0)
        {
            // The first grasp holding a Scavenger decides the result; whether that Scavenger is
            // dead is not checked here, unlike in PlayerEdit.
            for (int i = 0; i < slugPlayer.grasps.Length; i++)
            {
                if (slugPlayer.grasps[i] != null
                    && slugPlayer.grasps[i].grabbedChunk != null
                    && slugPlayer.grasps[i].grabbedChunk.owner is Scavenger)
                {
                    // The sum starts from the story save's stored karma, not from the player's
                    // Karma property.
                    karma = (self.room.game.session as StoryGameSession).saveState.deathPersistentSaveData.karma
                        + (slugPlayer.grasps[i].grabbedChunk.owner as Scavenger).abstractCreature.karmicPotential;
                    break;
                }
            }
        }
        bool robolockMSC;
        // Index 0 or 1 picks the requirement for the side the gate lets through from; the same
        // choice is used for the parse and the Expedition check below. A robo-lock gate passes
        // when the save has the robo and the mark, outside the three listed regions.
        if (ModManager.MSC && ((self.karmaRequirements[(self.letThroughDir ? 0 : 1)] == MoreSlugcats.MoreSlugcatsEnums.GateRequirement.RoboLock
            && self.room.game.session is StoryGameSession && (self.room.game.session as StoryGameSession).saveState.hasRobo
            && (self.room.game.session as StoryGameSession).saveState.deathPersistentSaveData.theMark)
            && self.room.world.region.name != "SL" && self.room.world.region.name != "MS" && self.room.world.region.name != "DM"))
        {
            robolockMSC = true;
        }
        else
        {
            robolockMSC = false;
        }
        // Keeps -1 only if the requirement string does not parse.
        int karmaRequirement = -1;
        bool enoughKarma = false;

        if (int.TryParse(self.karmaRequirements[(self.letThroughDir ? 0 : 1)].value,
            System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture,
            out karmaRequirement))
        {
            // Gate requirement strings hold the karma level one-based while karma is zero-based,
            // so a requirement of "3" passes at karma 2 or more. Requirements that do not parse as
            // a number leave enoughKarma false.
            enoughKarma = karmaRequirement - 1 <= karma;
        }
        bool expeditionOverride;
        // With both mods on in Expedition mode, an Artificer run passes a robo-lock gate in region
        // UW whose room name contains "LC".
        if (ModManager.MSC && ModManager.Expedition && self.room.game.rainWorld.ExpeditionMode)
        {
            if (self.karmaRequirements[(self.letThroughDir ? 0 : 1)] == MoreSlugcats.MoreSlugcatsEnums.GateRequirement.RoboLock
            && Expedition.ExpeditionData.slugcatPlayer == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer
            && self.room.world.region.name == "UW"
            && self.room.abstractRoom.name.Contains("LC"))
            {
                expeditionOverride = true;
            }
            else
            {
                expeditionOverride = false;
            }
        }
        else
        {
            expeditionOverride = false;
        }
        // Any one of the four conditions opens the gate, so an unlocked gate stays open whatever
        // the karma.
        return (robolockMSC || enoughKarma) || self.unlocked || expeditionOverride;
    }
    public void PlayerEdit(On.Player.orig_Update orig, Player self, bool eu)
    {
        // The original update runs first so the meter values set below replace whatever it set
        // this frame.
        orig.Invoke(self, eu);
        // Acts only when both the story character and this player's own class are in the listed
        // set, the player has no AI, and the first camera has a HUD with a karma meter.
        if (ModManager.MSC && (self.room.game.StoryCharacter == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Rivulet
            || self.room.game.StoryCharacter == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer
            || self.room.game.StoryCharacter == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Saint
            || self.room.game.StoryCharacter == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Gourmand
            || self.room.game.StoryCharacter == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear
            || self.room.game.StoryCharacter == SlugcatStats.Name.White || self.room.game.StoryCharacter == SlugcatStats.Name.Yellow || self.room.game.StoryCharacter == SlugcatStats.Name.Red)
            && (self.slugcatStats.name == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Rivulet
            || self.slugcatStats.name == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer
            || self.slugcatStats.name == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Saint
            || self.slugcatStats.name == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Gourmand
            || self.slugcatStats.name == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear
            || self.slugcatStats.name == SlugcatStats.Name.White || self.slugcatStats.name == SlugcatStats.Name.Yellow || self.slugcatStats.name == SlugcatStats.Name.Red)
            && self.AI == null && self.room.game.cameras[0] != null && self.room.game.cameras[0].hud != null && self.room.game.cameras[0].hud.karmaMeter != null)
        {
            Scavenger grabbedScav = null;
            if (self.grasps.Length > 0)
            {
                // Only a dead Scavenger starts the preview here, and the first one found is used.
                for (int i = 0; i < self.grasps.Length; i++)
                {
                    if (self.grasps[i] != null
                    && self.grasps[i].grabbedChunk != null
                    && self.grasps[i].grabbedChunk.owner is Scavenger
                    && (self.grasps[i].grabbedChunk.owner as Scavenger).dead)
                    {
                        grabbedScav = self.grasps[i].grabbedChunk.owner as Scavenger;
                        break;
                    }
                }
            }
            // Holding one keeps the meter on screen by raising its visibility counter to at least
            // 40 each frame.
            if (grabbedScav != null && self.room.game.cameras[0].hud.karmaMeter.forceVisibleCounter < 40)
            {
                self.room.game.cameras[0].hud.karmaMeter.forceVisibleCounter = 40;
            }
            if (self.room.game.cameras[0].hud.karmaMeter.forceVisibleCounter > 0)
            {
                if (grabbedScav != null)
                {
                    // The preview is saved karma plus the Scavenger's potential, clamped to 0
                    // through 9.
                    int preview = Mathf.Clamp((self.abstractCreature.world.game.session as StoryGameSession).saveState.deathPersistentSaveData.karma + grabbedScav.abstractCreature.karmicPotential, 0, 9);
                    // The shown cap is 5 for previews up to 4 and at least 6 above that, then
                    // raised to KarmaCap clamped to 4 through 9, and never below the preview.
                    // Example: saved 3 plus potential 3 gives 6 and cap 6; with KarmaCap 8 the cap
                    // becomes 8.
                    int previewCap = 5;
                    if (preview > 4)
                    {
                        previewCap = Mathf.Max(6, preview);
                    }
                    previewCap = Mathf.Max(previewCap, Mathf.Clamp(self.KarmaCap, 4, 9));
                    if (preview > previewCap)
                    {
                        previewCap = preview;
                    }
                    self.room.game.cameras[0].hud.karmaMeter.ClearScavengerFlash();
                    self.room.game.cameras[0].hud.karmaMeter.displayKarma = new RWCustom.IntVector2(preview, previewCap);
                }
                else
                {
                    // When the meter still shows more than the player's real karma, as right after
                    // a preview, the drop flash plays before the meter returns to Karma limited by
                    // KarmaCap.
                    int shown = self.room.game.cameras[0].hud.karmaMeter.displayKarma.x;
                    int karma = Mathf.Min(self.Karma, self.KarmaCap);
                    if (shown > karma)
                    {
                        self.room.game.cameras[0].hud.karmaMeter.DropScavengerFlash();
                    }
                    self.room.game.cameras[0].hud.karmaMeter.displayKarma = new RWCustom.IntVector2(karma, Mathf.Clamp(self.KarmaCap, 4, 9));
                }
                // The symbol sprite is looked up again from the new displayKarma so the drawn
                // symbol matches the values just set.
                self.room.game.cameras[0].hud.karmaMeter.karmaSprite.element = Futile.atlasManager.GetElementWithName(HUD.KarmaMeter.KarmaSymbolSprite(true, self.room.game.cameras[0].hud.karmaMeter.displayKarma));
            }
        }
    }
}
