// Stand-in for the ad SDK's full-screen ad places.
public enum FullScreenADPos
{
    Failed
}
