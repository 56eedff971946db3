using UnityEngine;

/// <summary>
/// Badge number drawn by the UILabel on the same object.
/// </summary>
public class NumberDrawer : MonoBehaviour
{
    public void SetNumberRapid(int number)
    {
        GetComponent<UILabel>().text = number.ToString();
    }
}
