// Stand-in for Unity's UnityEngine.SceneManagement.SceneUtility: build indices of the scenes the host registered.
namespace UnityEngine.SceneManagement
{
    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath)
        {
            return SceneManager.BuildIndexOf(scenePath);
        }
    }
}
