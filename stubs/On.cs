// Stand-in for the On.* hooks that MonoMod's HookGen generates from the game, which no registry
// serves: On.Player's Update event, whose add installs a Hook on Player.Update.
namespace On
{
    public static class Player
    {
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);

        public static event hook_Update Update
        {
            add
            {
                new MonoMod.RuntimeDetour.Hook(typeof(global::Player).GetMethod("Update"), value);
            }
            remove
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
