// Stand-in for Unity's UI and scene loading (UnityEngine.UI, UnityEngine.SceneManagement): what
// the game's scripts set and read; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Color color;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => Host.nextScene = sceneName;
    }
}
