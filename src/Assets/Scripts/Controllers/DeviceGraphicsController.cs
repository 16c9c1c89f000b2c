/*
 * Picks a graphics quality tier from the GPU name that SystemInfo reports and stores it in the
 * static quality field, which GameController also reads when it decides whether to downscale the
 * screen. Awake runs the detection first and then copies the result into the assigned
 * gameController's qualityMode, so gameController must be set before the scene starts.
 */
using UnityEngine;

public class DeviceGraphicsController : MonoBehaviour
{
    public GameController gameController;

    public enum QualityMode
    {
        HIGH = 1,
        LOW = 2
    }

    /// <summary>
    /// Starts as LOW and is shared by every instance. The last SetGraphicsFilter call decides its
    /// value.
    /// </summary>
    public static QualityMode quality = QualityMode.LOW;

    private void Awake()
    {
        SetGraphicsFilter();
        gameController.qualityMode = quality;
    }

    private void SetGraphicsFilter()
    {
        // Matching is by lowercase substring, so "Adreno (TM) 320" gives LOW, while "Adreno (TM)
        // 330" matches none of the listed numbers and gives HIGH.
        if (SystemInfo.graphicsDeviceName.ToLower().Contains("adreno"))
        {
            if (SystemInfo.graphicsDeviceName.ToLower().Contains("320") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("130") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("200") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("203") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("205") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("302") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("304") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("305") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("306") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("308"))
            {
                quality = QualityMode.LOW;
            }
            else
            {
                quality = QualityMode.HIGH;
            }
        }
        else if (SystemInfo.graphicsDeviceName.ToLower().Contains("mali"))
        {
            // "Mali-400 MP" falls into LOW, but "Mali-400 MP4" is excluded by the mp4 test and
            // gives HIGH.
            if (SystemInfo.graphicsDeviceName.ToLower().Contains("604") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("624") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("200") ||
                SystemInfo.graphicsDeviceName.ToLower().Contains("300") ||
                (SystemInfo.graphicsDeviceName.ToLower().Contains("400") &&
                 !SystemInfo.graphicsDeviceName.ToLower().Contains("mp4") &&
                 !SystemInfo.graphicsDeviceName.ToLower().Contains("mp2")))
            {
                quality = QualityMode.LOW;
            }
            else
            {
                quality = QualityMode.HIGH;
            }
        }
        else if (SystemInfo.graphicsDeviceName.ToLower().Contains("powervr"))
        {
            quality = QualityMode.LOW;
        }
        else
        {
            // Any GPU name outside the Adreno, Mali and PowerVR checks gets LOW.
            quality = QualityMode.LOW;
        }
    }
}
