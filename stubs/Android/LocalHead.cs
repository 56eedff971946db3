// Stand-in for the Java helper that hands over the picture the player picked on the phone.
namespace AndroidJava
{
    public static class LocalHead
    {
        public static byte[] GetHeadImageData()
        {
            return StandIn.Device.HeadImage;
        }
    }
}
