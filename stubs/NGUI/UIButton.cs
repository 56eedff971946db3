// Stand-in for NGUI's UIButton (headless): whether a click reaches its object, and its sprite.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;
    public bool pixelSnap;
    bool m_isEnabled = true;
    string m_normalSprite;

    public bool isEnabled
    {
        get
        {
            Collider c = GetComponent<Collider>();
            return enabled && m_isEnabled && (c == null || c.enabled);
        }
        // NGUI toggles the collider here; this stub keeps its own flag instead.
        set { m_isEnabled = value; }
    }

    public string normalSprite
    {
        get { return m_normalSprite; }
        set
        {
            m_normalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }
}
