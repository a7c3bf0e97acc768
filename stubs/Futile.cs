// Stand-in for the Futile sprite library the game draws with, which no registry serves: an atlas
// manager that hands out elements by name, and a sprite showing one. Nothing is drawn.
public class Futile
{
    public static FAtlasManager atlasManager = new FAtlasManager();
}

public class FAtlasManager
{
    public FAtlasElement GetElementWithName(string elementName)
    {
        return new FAtlasElement { name = elementName };
    }
}

public class FAtlasElement
{
    public string name;
}

public class FSprite
{
    public FAtlasElement element;
}
