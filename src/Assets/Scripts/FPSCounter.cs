/*
 * Draws a smoothed frame time and frame rate in black text near the top-left of the screen, sized
 * from the screen height.
 */
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class FPSCounter : MonoBehaviour
    {
        float deltaTime;
        private void Update()
        {
            // Moves a tenth of the way toward each new frame time, giving a running average that
            // ignores Time.timeScale.
            deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        }

        void OnGUI()
        {
            int width = Screen.width, height = Screen.height;

            GUIStyle style = new GUIStyle();

            Rect rect = new Rect(0, height / 10, width, height * 2 / 50);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = height * 2 / 50;
            style.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            float msec = deltaTime * 1000.0f;
            // An averaged 0.0167 s frame shows as "16.7 ms (60 fps)".
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            GUI.Label(rect, text, style);
        }
    }
}
