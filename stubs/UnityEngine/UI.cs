// Plain stand-in of Unity's UI graphics (UnityEngine.UI) for running the game's scripts without Unity.
// Nothing is drawn: they only hold colour, sprite and text.

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
