// Stand-in for the anti-cheat plugin's ObscuredPrefs: values kept XOR-masked, as hex, under a masked key in PlayerPrefs.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Names are masked with the secret alone and values with the name plus the secret, and both go
    /// to PlayerPrefs as hex text, so every value type shares one string entry per name and a name
    /// that was never set reads as its default.
    /// </summary>
    public static class ObscuredPrefs
    {
        private const string Secret = "obscured";

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(Key(key));
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(Key(key));
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetLong(string key, long value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static long GetLong(string key, long defaultValue = 0)
        {
            string value = Get(key);
            return value == null ? defaultValue : long.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            string value = Get(key);
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key) ?? defaultValue;
        }

        private static void Set(string key, string value)
        {
            PlayerPrefs.SetString(Key(key), Convert.ToHexString(Mask(key, Encoding.UTF8.GetBytes(value ?? string.Empty))));
        }

        private static string Get(string key)
        {
            return HasKey(key) ? Encoding.UTF8.GetString(Mask(key, Convert.FromHexString(PlayerPrefs.GetString(Key(key))))) : null;
        }

        private static string Key(string key)
        {
            return Convert.ToHexString(Mask(string.Empty, Encoding.UTF8.GetBytes(key)));
        }

        /// <summary>XOR with the key and the secret; applying it twice gives the bytes back.</summary>
        private static byte[] Mask(string key, byte[] bytes)
        {
            byte[] pad = Encoding.UTF8.GetBytes(key + Secret);
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= pad[i % pad.Length];
            }
            return bytes;
        }
    }
}
