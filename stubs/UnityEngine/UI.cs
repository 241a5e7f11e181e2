// Stand-in for Unity's UI Image (UnityEngine.UI): holds the sprite it shows.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        /// <summary>
        /// Only stores the sprite; Unity's Image also marks itself for redraw.
        /// </summary>
        public Sprite sprite;
    }
}
