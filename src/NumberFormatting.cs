using System.Globalization;

namespace ProbeQualificationViewer;

/// <summary>
/// Formats numeric values with a fixed, user-selectable number of decimal places.
/// </summary>
internal static class NumberFormatting
{
    /// <summary>Three decimal places is the application default.</summary>
    public const int DefaultDecimalPlaces = 3;

    /// <summary>User input is clamped to this inclusive range.</summary>
    public const int MaximumDecimalPlaces = 10;

    /// <summary>
    /// Formats a value using decimal midpoint-away-from-zero rounding and culture-aware separators.
    /// </summary>
    public static string Format(decimal value, int decimalPlaces, CultureInfo? culture = null)
    {
        // Clamping keeps Math.Round within its allowed digit range; for example -2 becomes 0 and
        // 12 becomes 10.
        var digits = Math.Clamp(decimalPlaces, 0, MaximumDecimalPlaces);
        // Round explicitly first so midpoints go away from zero, e.g. 2.0005 at 3 places gives
        // 2.001, not 2.000.
        var rounded = Math.Round(value, digits, MidpointRounding.AwayFromZero);
        // The digit count is written in invariant form so the format string is always like "F3";
        // only separators follow the culture.
        return rounded.ToString($"F{digits.ToString(CultureInfo.InvariantCulture)}", culture ?? CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Formats a floating-point value using the same rounding and culture rules as <see cref="Format(decimal,int,CultureInfo?)"/>.
    /// </summary>
    public static string Format(double value, int decimalPlaces, CultureInfo? culture = null)
    {
        var digits = Math.Clamp(decimalPlaces, 0, MaximumDecimalPlaces);
        // The double overload uses the same clamp and midpoint rule as the decimal overload.
        var rounded = Math.Round(value, digits, MidpointRounding.AwayFromZero);
        return rounded.ToString($"F{digits.ToString(CultureInfo.InvariantCulture)}", culture ?? CultureInfo.CurrentCulture);
    }
}
