using UnityEngine;

/// <summary>
/// Head picture change; a picture from the device becomes the player's head.
/// </summary>
public class UIChangeHead : UIWindow
{
    public void UploadLocalImage(byte[] bytes)
    {
        var head = new Texture2D(2, 2);
        head.LoadImage(bytes);
        CloudLoginManager.Instance.MyHeadImg = head;
        if (MapController.Instance != null)
            MapController.Instance.SetMySocialHead(head);
    }
}
