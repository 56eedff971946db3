// Stand-in for BestHTTP's update object, which hands finished requests to their callbacks each frame.
using UnityEngine;

namespace BestHTTP
{
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
