// Stand-in for NGUI's UIInput (headless): the typed text.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string value = "";
}
