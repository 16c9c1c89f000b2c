/*
 * Hands a scene name to LoadingScreenManager's static LoadScene, adding nothing itself.
 */
using UnityEngine;

public class ScreensFader : MonoBehaviour
{
    public static void LoadScene(string sceneName)
    {
        LoadingScreenManager.LoadScene(sceneName);
    }
}
