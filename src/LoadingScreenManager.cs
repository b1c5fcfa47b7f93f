/*
 * Loads the named scene at once through SceneManager, with no loading screen.
 */
using UnityEngine.SceneManagement;

public class LoadingScreenManager
{
    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
