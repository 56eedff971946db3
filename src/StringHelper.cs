using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class StringHelper
{
    public static string GetQQGroupStr()
    {
        return Localization.Get("UIQQGroup");
    }

    public static string GetTimeCountDownString(TimeSpan span)
    {
        // The largest non-zero unit decides the format; days come with hours and minutes even when
        // those are 0. A span under a minute gives a fixed one-minute text, and a zero or negative
        // span gives an empty string.
        if (span.Days > 0)
        {
            return span.Days + Localization.Get("TxtDays") + span.Hours + Localization.Get("TxtHours") + span.Minutes
            + Localization.Get("TxtMin");
        }
        if (span.Hours > 0)
        {
            return span.Hours + Localization.Get("TxtHours") + span.Minutes + Localization.Get("TxtMin");
        }
        if (span.Minutes > 0)
        {
            return span.Minutes + Localization.Get("TxtMin");
        }
        if (span.Seconds > 0)
        {
            return "1Min";
        }
        return string.Empty;
    }

    /// <summary>
    /// Splits on commas or pipes and skips empty pieces, so "1,2|3" with size 4 gives [1,2,3,0]. A
    /// null string, a non-number or more pieces than arraySize returns all zeros.
    /// </summary>
    public static int[] TransStringToIntArray(string str, int arraySize)
    {
        int[] itemarray = null;
        try
        {
            string[] strItemsarray = str.Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries);
            itemarray = new int[arraySize];
            for (int i = 0; i < strItemsarray.Length; ++i)
            {
                itemarray[i] = Convert.ToInt32(strItemsarray[i]);
            }
            return itemarray;
        }
        catch
        {
            return new int[arraySize];
        }
    }

    /// <summary>
    /// 将星级对应的数组转化为字符串
    /// </summary>
    /// <param name="arrays"></param>
    /// <returns></returns>
    public static string TransArrayIntToString(int[] arrays)
    {
        //防止初始化的时候关卡可用数量被修改为0
        if (LocalUser.Current.StageAvailableCount>0 && arrays != null)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < arrays.Length; ++i)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(arrays[i]);
            }
            if (sb.Length > 0)
            {
                return sb.ToString();
            }
            return "0";
        }
        else
        {
            return "0";
        }
    }

    /// <summary>
    /// Covers 0–999. Above 999, zero and negative input all give an empty string. Examples: 105
    /// gives 一百零五, 110 gives 一百一十, 15 gives 十五, 20 gives 二十.
    /// </summary>
    public static string GetChineseNumber(int number)
    {
        string rst = string.Empty;
        if (number > 999)
        {
            return rst;
        }
        int hundred = number / 100;//百位
        int ten = (number % 100) / 10;//十位
        int one = number % 10;//个位
        if (number >= 100)
        {
            if (number % 100 == 0)
            {
                rst = GetChineseSingleNumber(hundred) + "百";
            }
            else
            {
                if (ten == 0 && one != 0)
                {
                    rst = GetChineseSingleNumber(hundred) + "百零" + GetChineseSingleNumber(one);
                }
                else
                {
                    rst = GetChineseSingleNumber(hundred) + "百" + GetChineseSingleNumber(ten) + "十" + GetChineseSingleNumber(one);
                }
            }
        }
        else if (number >= 10)
        {
            if (ten == 1)
            {
                rst = "十" + GetChineseSingleNumber(one);
            }
            else
            {
                rst = GetChineseSingleNumber(ten) + "十" + GetChineseSingleNumber(one);
            }
        }
        else
        {
            rst = GetChineseSingleNumber(one);
        }
        return rst;
    }

    private static string GetChineseSingleNumber(int number)
    {
        switch (number)
        {
            case 1: return "一";
            case 2: return "二";
            case 3: return "三";
            case 4: return "四";
            case 5: return "五";
            case 6: return "六";
            case 7: return "七";
            case 8: return "八";
            case 9: return "九";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// One for each countdown overload. Each holds the last reported second, so secondChange is
    /// set once each time the value drops by a second or more; a longer countdown seeds it anew.
    /// </summary>
    private static long m_lastSecond = 0;
    private static long m_lastRangeSecond = 0;

    /// <summary>
    /// 2017-02-16 为了计算倒计时consumabledid数据的时候，需要计算结束时间减去当前时间
    /// </summary>
    /// <param name="leftSecond"></param>
    /// <param name="secondChange"></param>
    /// <returns></returns>
    public static string GetTimeCountDownString(out long leftSecond, out bool secondChange)
    {
        leftSecond = 0;
        secondChange = false;
        DateTime time = GlobalVars.ServerTime.Date.AddDays(1);
        var now = GlobalVars.ServerTime;
        leftSecond = (long)(time - now).TotalSeconds;
        if (m_lastSecond == 0 || leftSecond > m_lastSecond)
        {
            m_lastSecond = leftSecond;
        }
        long h = leftSecond / 3600;
        long m = (leftSecond / 60) % 60;
        long s = leftSecond - h * 3600 - m * 60;
        // Once the target has passed, the result shows 00:00:00 and leftSecond is forced to 0.
        if (leftSecond < 0)
        {
            leftSecond = 0;
            return "00" + ":" + "00" + ":" + "00";
        }
        // The first call, or any call while m_lastSecond is 0 or below the time left, seeds the
        // value and reports no change.
        if (m_lastSecond - leftSecond >= 1)
        {
            m_lastSecond = leftSecond;
            secondChange = true;
        }
        return h.ToString("D2") + ":" + m.ToString("D2") + ":" + s.ToString("D2");
    }

    /// <summary>
    /// 带参数判断刻
    /// </summary>
    public static string GetTimeCountDownString(DateTime start, DateTime end,out long leftSecond, out bool secondChange)
    {
        leftSecond = 0;
        secondChange = false;
        leftSecond = (long)(end - start).TotalSeconds;
        if (m_lastRangeSecond == 0 || leftSecond > m_lastRangeSecond)
        {
            m_lastRangeSecond = leftSecond;
        }
        long h = leftSecond / 3600;
        long m = (leftSecond / 60) % 60;
        long s = leftSecond - h * 3600 - m * 60;
        if (leftSecond < 0)
        {
            leftSecond = 0;
            return "00" + ":" + "00" + ":" + "00";
        }
        if (m_lastRangeSecond - leftSecond >= 1)
        {
            m_lastRangeSecond = leftSecond;
            secondChange = true;
        }
        return h.ToString("D2") + ":" + m.ToString("D2") + ":" + s.ToString("D2");
    }
}
