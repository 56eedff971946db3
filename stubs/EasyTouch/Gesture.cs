// Stand-in for EasyTouch's Gesture (headless): where the finger is on the screen.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
    }
}
