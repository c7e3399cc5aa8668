// Stand-in for Unity's UI package (UnityEngine.UI): the Text and Image components the game sets.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite overrideSprite;
    }
}
