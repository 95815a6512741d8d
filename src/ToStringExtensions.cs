/*
 * Formats numbers for display, either as short magnitude strings or as dollar amounts. The int and
 * uint overloads convert their input and reuse the float versions.
 */
using UnityEngine;

public static class ToStringExtensions {
    private const string CurrencySymbol = "$";

    public static string ToStringSI(this float input) {
        string siRepresentation;
        // Thresholds are inclusive and checked from largest to smallest: 1500 becomes 1.5 with a k
        // suffix, and 2000000 becomes 2 with an m suffix.
        if (input >= 1000000000f)
            siRepresentation = (input / 1000000000f).ToStringLoc("0.##") + "b";
        else if (input >= 1000000f)
            siRepresentation = (input / 1000000f).ToStringLoc("0.##") + "m";
        else if (input >= 1000f)
            siRepresentation = (input / 1000f).ToStringLoc("0.##") + "k";
        else
            siRepresentation = input.ToStringLoc("0.##");
        return siRepresentation;
    }
    public static string ToStringSI(this int input) {
        return ToStringSI((float)input);
    }
    public static string ToStringSI(this uint input) {
        return ToStringSI((float)input);
    }

    public static string ToStringSIC(this float input) {
        return CurrencySymbol + ToStringSI(input);
    }
    public static string ToStringSIC(this int input) {
        return ToStringSIC((float)input);
    }
    public static string ToStringSIC(this uint input) {
        return ToStringSIC((float)input);
    }

    public static string ToStringC(this int input) {
        return CurrencySymbol + input.ToStringLoc("N0");
    }
    public static string ToStringC(this float input) {
        // The fraction is dropped by truncation before formatting, so 9.99 shows as 9 with the
        // currency symbol.
        return ((int)input).ToStringC();
    }
    public static string ToStringC(this uint input) {
        return ((int)input).ToStringC();
    }
}
