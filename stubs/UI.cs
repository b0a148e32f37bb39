// Stand-in for the UI, TextMeshPro and visual scripting packages that the game's scripts name: not
// those packages. The fields hold what the scripts set and read; nothing is drawn.
namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Rendering
{
    // Only so that the scripts' using directive has a namespace to name.
    internal static class Anchor { }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public float fontSize = 36;
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}

namespace Unity.VisualScripting
{
    using UnityEngine;

    public static class ComponentExtensions
    {
        public static T AddComponent<T>(this Component component) where T : Component => component.gameObject.AddComponent<T>();
    }

    public static class UnityObjectUtility
    {
        public static bool IsDestroyed(Object target) => target == null;
    }
}
