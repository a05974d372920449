/*
 * Takes a screenshot with a second camera and shares it as a PNG file through an Android share
 * intent. TakeScreenShot is a coroutine. It turns on ssCamera, waits for the end of the frame,
 * renders the camera into a temporary RenderTexture the size of the screen and copies that into a
 * new Texture2D. CallShare encodes whatever screenTexture currently holds, writes it under
 * persistentDataPath and passes that path to StartShareIntent.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class Share : UnitySingleton<Share>
{
    /// <summary>
    /// {0} is filled with the score and {1} with the high score.
    /// </summary>
    private const string TEXT = "{0} on #fruitcube. My top is {1}. http://developer.example/fruitcube";

    private const string SUBJECT = "Fruit Cube";

    public Texture2D screenTexture;
    public Camera ssCamera;

    // The last texture made here; the default picture is an asset and is never destroyed.
    private Texture2D takenTexture;

    public void CallShare(int score, int highScore)
    {
        byte[] bytes = screenTexture.EncodeToPNG();
        // The file name goes down to the second, so two shares within the same second write to the
        // same file.
        string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        File.WriteAllBytes(destination, bytes);
        AndroidSocialGate.StartShareIntent(SUBJECT, string.Format(TEXT, score, highScore), destination);
    }

    public IEnumerator TakeScreenShot(Transform player)
    {
        ssCamera.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        int resWidth = Screen.width;
        int resHeight = Screen.height;

        
        // The texture made by the previous call is destroyed before it is replaced, which keeps at
        // most one created texture alive.
        Destroy(takenTexture);
        screenTexture = takenTexture = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, resWidth, resHeight / 2), 0, 0);
        screenTexture.Apply();

        RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
        ssCamera.targetTexture = rt;
        Destroy(takenTexture);
        screenTexture = takenTexture = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
        
        ssCamera.Render();
        // ReadPixels reads from the active render texture, so rt must be active before the copy
        // below.
        RenderTexture.active = rt;
        
        screenTexture.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
        screenTexture.Apply();
        
        // The target is reset and rt is deactivated before rt is destroyed, and the camera is
        // switched off again.
        ssCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        
        ssCamera.gameObject.SetActive(false);
    }
}
