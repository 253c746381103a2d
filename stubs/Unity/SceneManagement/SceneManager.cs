// Stand-in for UnityEngine.SceneManagement: the one scene the player runs, with its root objects.
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";

        public GameObject[] GetRootGameObjects()
        {
            return SceneState.Roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene();
        }
    }
}
