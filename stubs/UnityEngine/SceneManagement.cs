// Stand-in for Unity's SceneManager: the active scene's name; loading a scene only renames it.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "" };

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { active = new Scene { name = sceneName }; }
    }
}
