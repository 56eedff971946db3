// Stand-in for the Umeng analytics SDK's bonus events: recorded only.
using StandIn;

namespace Umeng
{
    public static class GA
    {
        public enum BonusSource
        {
            签到奖励,
            困难关奖励
        }

        public static void Bonus(double coin, BonusSource source)
        {
            Device.Record("Umeng.Bonus", coin, source);
        }
    }
}
