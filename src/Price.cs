using System.Globalization;
using System.Numerics;

/// <summary>
/// Compact coin amounts in the manner of AllExtension.ToSci: 2,500 gives "2.50K", 150,000,000
/// gives "150M", 999 gives "999".
/// </summary>
public static class Price
{
    private static readonly string[] Units = { "K", "M", "B", "T" };

    /// <summary>
    /// Takes the digits of an amount, as BigInt.ValueStr holds them.
    /// </summary>
    public static string PriceTranslation(string value)
    {
        return PriceTranslation(BigInteger.Parse(value, NumberStyles.Float));
    }

    public static string PriceTranslation(BigInteger value)
    {
        // Beyond the largest unit the number before "T" just grows.
        for (int i = Units.Length; i > 0; i--)
        {
            BigInteger unit = BigInteger.Pow(1000, i);
            if (value >= unit)
            {
                if (value >= unit * 100)
                {
                    return string.Format("{0}{1}", value / unit, Units[i - 1]);
                }

                // Two decimals, cut rather than rounded, so 99,999 gives "99.99K", not "100.00K".
                BigInteger hundredths = value * 100 / unit;
                return string.Format("{0}.{1:D2}{2}", hundredths / 100, (int)(hundredths % 100), Units[i - 1]);
            }
        }

        return value.ToString();
    }
}
