/*
 * Awake loads GameSettings.jsonc from streaming assets into a fresh static
 * GameSettings.GameConfig, so other components can read it in their Start; fields missing from the
 * file keep their defaults.
 */
using UnityEngine;
using GameConfiguration;

public class GameSettingsManager : MonoBehaviour
{
    private void Awake()
    {
        string data = Helper.ReadStreamingAssetFile(Application.streamingAssetsPath + "/GameSettings.jsonc", true);
        GameSettings.GameConfig = new GameSettings();
        JsonUtility.FromJsonOverwrite(data, GameSettings.GameConfig);
    }
}
