using UnityEngine;

public class GameData : MonoBehaviour
{
    /// <summary>
    /// Stores stars + 1 under the level's key, since 0 there means locked, unless more is stored
    /// already. The level becomes "last", the one that Play starts.
    /// </summary>
    public void Save(string level, int stars)
    {
        if (PlayerPrefs.GetInt(level, 0) < stars + 1)
        {
            PlayerPrefs.SetInt(level, stars + 1);
        }
        PlayerPrefs.SetString("last", level);
    }
}
