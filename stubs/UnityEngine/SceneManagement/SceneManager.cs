// Stand-in for UnityEngine.SceneManagement: loads are asked of the host's scene builder at the end of the frame.
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int _handle;
        readonly string _name;
        internal Scene(int handle, string name) { _handle = handle; _name = name; }
        public string name => _name;
        public bool IsValid() => _name != null;
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle && a._name == b._name;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName, LoadSceneMode.Single, false);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, mode, false);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(sceneName, LoadSceneMode.Single, true);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.QueueUnload(sceneName);
        public static Scene GetActiveScene() => Engine._activeScene;
        public static Scene GetSceneByName(string name) => Engine._scenes.FirstOrDefault(s => s.name == name);
        public static bool SetActiveScene(Scene scene)
        {
            if (!Engine._scenes.Contains(scene)) return false;
            Engine._activeScene = scene;
            return true;
        }
    }
}
