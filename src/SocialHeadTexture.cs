/*
 * Switches a head display between a textured image, a loading indicator and a named placeholder
 * sprite. TryDisplayHead picks the path: values containing "http" go to CloudLoginManager's head
 * download together with this component, and other values become a sprite name for the placeholder
 * and the button's normal sprite.
 */
using UnityEngine;

public class SocialHeadTexture : MonoBehaviour
{
    public UITexture Head;
    public UISprite LoadingImg;
    public UISprite BeforeLoadingImg;
    public bool hasDestroyed;

    void OnStart()
    {
        hasDestroyed = false;
    }

    void OnDestroy()
    {
        hasDestroyed = true;
    }

    public void EndLoadingHead(Texture2D head)
    {
        if (Head != null)
        {
            Head.gameObject.SetActive(true);
            Head.mainTexture = head;
        }
        if (LoadingImg != null)
        {
            LoadingImg.gameObject.SetActive(false);           
        }
        if (BeforeLoadingImg != null)
        {
            BeforeLoadingImg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike EndLoadingHead, nothing here is null-checked, so Head and LoadingImg must be
    /// assigned; the indicator takes Head's size so it covers the same area.
    /// </summary>
    public void StartLoadingHead()
    {
        Head.gameObject.SetActive(false);
        LoadingImg.gameObject.SetActive(true);
        LoadingImg.width = Head.width;
        LoadingImg.height = Head.height;
    }

    public void HideImg()
    {
        LoadingImg.gameObject.SetActive(false);
        Head.mainTexture = null;   
        Head.gameObject.SetActive(false);
        if (BeforeLoadingImg != null)
        {
            BeforeLoadingImg.gameObject.SetActive(true);
        }
    }

    public void TryDisplayHead(string head)
    {
        UIButton button = GetComponent<UIButton>();
        if (string.IsNullOrEmpty(head))
            head = "Head" + LocalUser.Current.LocalHead;
        // Examples: empty input with LocalHead 4 becomes "Head4", fails to parse and is kept; "7"
        // becomes "Head7"; "0" or "-3" becomes "Head1".
        int headID = 0;
        if (int.TryParse(head, out headID))
        {
            if(headID > 0)
                head = "Head" + head;
            else
                head = "Head1";
        }
        if (head.Contains("http"))
        {
            CloudLoginManager.Instance.DownLoadHead(head.Replace("https", "http"), this);
        }
        else
        {
            LoadingImg.gameObject.SetActive(false);
            Head.mainTexture = null;
            Head.gameObject.SetActive(false);
            if (BeforeLoadingImg != null)
            {
                BeforeLoadingImg.gameObject.SetActive(true);
                BeforeLoadingImg.spriteName = head;
            }
            if (button != null)
            {
                button.normalSprite = head;
            }
        }
    }
}
