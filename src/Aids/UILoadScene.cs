/*
 * Loads the Unity scene whose name a UI event passes in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Aids
{
    public class UILoadScene : MonoBehaviour
    {
        public void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
        }
    }
}
