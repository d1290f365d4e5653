// Stand-in for the Unity engine: MainManager.cs names this namespace in a using line and calls
// nothing in it, so it holds only an empty SceneManager.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
