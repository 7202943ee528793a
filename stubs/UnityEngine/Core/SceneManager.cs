// Stand-in for UnityEngine.SceneManagement: scene loads go to StandIn.Engine, which calls the host's builder.
using StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null && name == Engine.s_currentScene;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetSceneByName(string name) => new Scene { name = name };
    }
}
