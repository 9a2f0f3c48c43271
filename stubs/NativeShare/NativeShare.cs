// Stand-in for the NativeShare plugin: the device's share sheet, printed instead of opened.
using System.IO;
using UnityEngine;

/// <summary>Shares a picture with a text through the device's share sheet.</summary>
public class NativeShare : MonoBehaviour
{
    /// <summary>Prints the text, the image path and whether the image file exists.</summary>
    public void ShareScreenshotWithText(string text, string screenshotPath)
    {
        var state = File.Exists(screenshotPath) ? "exists" : "missing";
        Debug.Log("[share] text: " + text + " | image: " + screenshotPath + " (" + state + ")");
    }
}
