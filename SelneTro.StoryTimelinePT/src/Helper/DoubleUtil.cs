/*
 * Compares doubles with a fixed tolerance: values closer than Epsilon count as equal, so
 * GreaterThanOrClose(1.0000001, 1.0000005) returns true.
 */
using System;

namespace SelneTro.StoryTimelinePT.Helper;

public static class DoubleUtil
{
    private const double Epsilon = 1.53e-06;

    public static bool AreClose(double value1, double value2)
    {
        return Math.Abs(value1 - value2) < Epsilon;
    }

    public static bool GreaterThanOrClose(double value1, double value2)
    {
        if (value1 <= value2)
        {
            return AreClose(value1, value2);
        }
        return true;
    }

    internal static bool IsDoubleFiniteOrNaN(object o)
    {
        // NaN passes because only infinities are rejected; o must be a boxed double or the cast
        // throws.
        return !double.IsInfinity((double)o);
    }
}
