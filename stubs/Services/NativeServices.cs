// Plain stand-ins of the native services plugin: its singleton, the native popup and the share
// sheet (they write to the log), and the store page opener.
using UnityEngine;

namespace SA.Common.Pattern
{
    // The same object as Singleton_Normal<T>.Instance.
    public class Singleton<T> : Singleton_Normal<T> where T : class, new()
    {
    }
}

public class UM_NotificationController
{
    public void ShowNotificationPoup(string title, string message)
    {
        Debug.Log("Popup: " + message);
    }
}

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        Debug.Log("Share: " + message.Replace("\n", " ") + " [image " + texture.width + "x" + texture.height + "]");
    }
}

public class MUtilsox : Singleton_Normal<MUtilsox>
{
    public void OpenStoreURL(string appId)
    {
        Application.OpenURL("https://store.example/app/" + appId);
    }
}
