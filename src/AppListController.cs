using UnityEngine.SceneManagement;

/// <summary>
/// Leaves the game for the game centre.
/// </summary>
public static class AppListController
{
    public static void BackToGameCenter()
    {
        SceneManager.LoadScene("GameCenter");
    }
}
