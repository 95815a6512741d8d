/*
 * Formats any IFormattable value with the current locale's culture, using the general "G" format
 * by default.
 */
using System;

public static class LocalizationExtensionMethods
{

    public static string ToStringLoc<T>(this T input, string format = "G") where T : IFormattable, IComparable
    {
        return input.ToString(format, LocalizationManager.GetCultureInfo());
    }
}
