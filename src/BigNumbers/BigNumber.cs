using System;
using System.Globalization;

namespace BigNumbers
{
    /// <summary>
    /// A mantissa in [1, 10) (or 0) times ten to an exponent, for values past a double's range.
    /// </summary>
    public struct BigNumber
    {
        private double m_mantissa;
        private int m_exponent;

        private BigNumber(double mantissa, int exponent)
        {
            double a = Math.Abs(mantissa);
            if (a == 0)
            {
                exponent = 0;
            }
            else if (a < 1 || a >= 10)
            {
                int k = (int)Math.Floor(Math.Log10(a));
                mantissa /= Math.Pow(10, k);
                exponent += k;
                if (Math.Abs(mantissa) >= 10) { mantissa /= 10; ++exponent; }
                if (Math.Abs(mantissa) < 1) { mantissa *= 10; --exponent; }
            }
            m_mantissa = mantissa;
            m_exponent = exponent;
        }

        private double Value { get { return m_mantissa * Math.Pow(10, m_exponent); } }

        public static implicit operator BigNumber(double v) { return new BigNumber(v, 0); }

        /// <summary>
        /// Reads plain or decimal digits, or the "1.5e300" form of ToExpString. Anything else is 0.
        /// </summary>
        public static implicit operator BigNumber(string s)
        {
            double m, e = 0;
            int i = s.IndexOf('e');
            if (i >= 0)
            {
                double.TryParse(s.Substring(i + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out e);
                s = s.Substring(0, i);
            }
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out m);
            return new BigNumber(m, (int)e);
        }

        public static BigNumber operator +(BigNumber a, BigNumber b)
        {
            if (a.m_exponent < b.m_exponent) { BigNumber t = a; a = b; b = t; }
            return new BigNumber(a.m_mantissa + b.m_mantissa / Math.Pow(10, a.m_exponent - b.m_exponent), a.m_exponent);
        }

        public static BigNumber operator -(BigNumber a, BigNumber b) { return a + new BigNumber(-b.m_mantissa, b.m_exponent); }
        public static BigNumber operator *(BigNumber a, BigNumber b) { return new BigNumber(a.m_mantissa * b.m_mantissa, a.m_exponent + b.m_exponent); }
        public static BigNumber operator /(BigNumber a, BigNumber b) { return new BigNumber(a.m_mantissa / b.m_mantissa, a.m_exponent - b.m_exponent); }

        private static int Compare(BigNumber a, BigNumber b) { return Math.Sign((a - b).m_mantissa); }
        public static bool operator <(BigNumber a, BigNumber b) { return Compare(a, b) < 0; }
        public static bool operator >(BigNumber a, BigNumber b) { return Compare(a, b) > 0; }
        public static bool operator <=(BigNumber a, BigNumber b) { return Compare(a, b) <= 0; }
        public static bool operator >=(BigNumber a, BigNumber b) { return Compare(a, b) >= 0; }
        public static bool operator ==(BigNumber a, BigNumber b) { return Compare(a, b) == 0; }
        public static bool operator !=(BigNumber a, BigNumber b) { return Compare(a, b) != 0; }
        public override bool Equals(object o) { return o is BigNumber b && this == b; }
        public override int GetHashCode() { return m_mantissa.GetHashCode() ^ m_exponent; }

        /// <summary>
        /// a as a percent of b, clamped to 0..100, and 0 when b is 0.
        /// </summary>
        public static float Percent(BigNumber a, BigNumber b)
        {
            if (b == 0) { return 0f; }
            BigNumber q = a / b * 100;
            return q > 100 ? 100f : q < 0 ? 0f : (float)q.Value;
        }

        public BigNumber Log10() { return m_exponent + Math.Log10(m_mantissa); }

        public string ToIntString() { return Fixed(Value, 0); }

        public string ToExpString()
        {
            return m_mantissa.ToString(CultureInfo.InvariantCulture) + "e" + m_exponent;
        }

        /// <summary>
        /// Whole numbers below 1000, then three significant digits and a suffix: K, M, B, T, aa, ab...
        /// </summary>
        public override string ToString()
        {
            int g = m_exponent < 3 ? 0 : m_exponent / 3;
            double v = m_mantissa * Math.Pow(10, m_exponent - g * 3);
            if (g == 0) { return Fixed(v, 0); }
            string suffix = g < 5 ? "KMBT".Substring(g - 1, 1) : "" + (char)('a' + (g - 5) / 26) + (char)('a' + (g - 5) % 26);
            return Fixed(v, Math.Abs(v) < 10 ? 2 : Math.Abs(v) < 100 ? 1 : 0) + suffix;
        }

        // Truncates to d decimals; the small nudge keeps 115 (1.15 * 100) or 300 (from 0.01f) whole.
        private static string Fixed(double v, int d)
        {
            double p = Math.Pow(10, d);
            return (Math.Truncate(v * p * (1 + 1e-5)) / p + 0).ToString("F" + d, CultureInfo.InvariantCulture);
        }
    }
}
