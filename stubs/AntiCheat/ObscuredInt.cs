// Stand-in for the anti-cheat plugin's ObscuredInt: an int kept XOR-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Each conversion from int draws a new random key; default(ObscuredInt) reads as 0.
    /// </summary>
    public struct ObscuredInt
    {
        private int m_key;
        private int m_hidden;

        private ObscuredInt(int value)
        {
            m_key = Random.Shared.Next();
            m_hidden = value ^ m_key;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.m_hidden ^ value.m_key;
        }

        public override string ToString()
        {
            return ((int)this).ToString();
        }
    }
}
