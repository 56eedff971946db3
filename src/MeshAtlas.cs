using UnityEngine;

/// <summary>
/// A sprite of the 3D map drawn from the map atlas; spriteName picks the atlas picture.
/// </summary>
public class MeshAtlas : MonoBehaviour
{
    public string spriteName;

    public void LocalPositionX(float x)
    {
        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
    }
}
