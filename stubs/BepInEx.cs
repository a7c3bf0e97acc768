// Stand-in for the BepInEx mod loader's plugin attribute and base class, which no registry
// serves. The loader itself is not rebuilt: the example and the tests do its part.
using System;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID;
        public string Name;
        public string Version;

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    public abstract class BaseUnityPlugin
    {
    }
}
