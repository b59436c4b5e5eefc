/*
 * Number formatting in the invariant culture, so group separators stay commas on any device
 * locale.
 */
using System.Globalization;

public static class StringHelpers
{
    /// <summary>
    /// 1234567 -> "1,234,567"
    /// </summary>
    public static string MoneyFormat(this int value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }
}
