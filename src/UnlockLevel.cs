using UnityEngine;

/// <summary>
/// Records in PlayerPrefs, under the key the scene sets, that the next level is unlocked.
/// </summary>
public class UnlockLevel : MonoBehaviour
{
    public string key;

    public void Unlock()
    {
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }
}
