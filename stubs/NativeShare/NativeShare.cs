// Stand-in for the NativeShare plugin: the device's share sheet, printed instead of opened.
using System.IO;
using UnityEngine;

/// <summary>Shares a picture with a text through the device's share sheet.</summary>
public class NativeShare : MonoBehaviour
{
    /// <summary>
    /// Prints the text, the image path and whether the image file exists. Like a share sheet,
    /// which opens the file only when it shows, it gives the file up to a second to be written.
    /// </summary>
    public void ShareScreenshotWithText(string text, string screenshotPath)
    {
        var wait = System.Diagnostics.Stopwatch.StartNew();
        while (!File.Exists(screenshotPath) && wait.ElapsedMilliseconds < 1000)
        {
            System.Threading.Thread.Sleep(10);
        }

        var state = File.Exists(screenshotPath) ? "exists" : "missing";
        Debug.Log("[share] text: " + text + " | image: " + screenshotPath + " (" + state + ")");
    }
}
