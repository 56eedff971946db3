// Stand-in for the KTPlay community SDK: always available, never on screen; calls recorded only.
using StandIn;

public static class KTPlay
{
    public static bool IsEnabled()
    {
        return true;
    }

    public static bool IsShowing()
    {
        return false;
    }

    public static void Show()
    {
        Device.Record("KTPlay.Show");
    }

    public static void OpenDeepLink(string link)
    {
        Device.Record("KTPlay.OpenDeepLink", link);
    }
}
