// Stand-in for Unity's UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Audio, UnityEngine.SceneManagement and
// UnityEngine.SocialPlatforms (not Unity's code): only the members the game's scripts use, holding values.

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
    }

    public class Button : Selectable { }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}

namespace UnityEngine.EventSystems
{
    // A plain object here (no input modules): current is never null
    public class EventSystem
    {
        static EventSystem instance = new EventSystem();
        public static bool pointerOverUI; // host-side: what IsPointerOverGameObject answers

        public static EventSystem current { get { return instance; } set { if (value != null) instance = value; } }
        public bool IsPointerOverGameObject() { return pointerOverUI; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.SceneManagement
{
    // exists so that `using UnityEngine.SceneManagement;` compiles
    internal static class SceneManagementPlaceholder { }
}

namespace UnityEngine.SocialPlatforms
{
    // exists so that `using UnityEngine.SocialPlatforms;` compiles
    internal static class SocialPlatformsPlaceholder { }
}
