/*
 * Handlers for UI buttons: restarting the active scene by reloading it by name, loading a named
 * scene, and leaving through AppListController.BackToGameCenter.
 */
namespace AntiSmoke
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class ButtonEvent : MonoBehaviour
    {
        public void ReloadScene()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public void LoadScene(string scenename)
        {
            SceneManager.LoadScene(scenename);
        }

        public void Quit()
        {
            AppListController.BackToGameCenter();
        }
    }
}
