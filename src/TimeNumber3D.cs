using UnityEngine;

/// <summary>
/// Countdown number shown on a riddle stage of the map.
/// </summary>
public class TimeNumber3D : MonoBehaviour
{
}
