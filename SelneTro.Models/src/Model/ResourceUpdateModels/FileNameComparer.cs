/*
 * Sorts file names in natural order, reading runs of digits as numbers and comparing every other
 * character without regard to case.
 */
using System;
using System.Collections.Generic;

namespace SelneTro.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// Compares file names the way Explorer lists them: digit runs by their number value
    /// ("clip2" before "clip10"), other characters case-insensitively.
    /// </summary>
    public class FileNameComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // With a null name, the ordinal ignore-case compare puts null before any string and
            // treats two nulls as equal.
            if (x == null || y == null)
            {
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            }
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                // Digits are read as a number only when both names have a digit at the same point;
                // a digit against a letter is compared as plain characters.
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // Leading zeros are dropped, and a longer digit run is a bigger number. For
                    // "clip2" against "clip10", "2" is shorter than "10", so clip2 comes first. No
                    // integer is parsed, so very long runs cannot overflow, and "a007" equals
                    // "a7".
                    var numberX = x.Substring(startX, i - startX).TrimStart('0');
                    var numberY = y.Substring(startY, j - startY).TrimStart('0');
                    var result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    // Characters are upper-cased with the invariant culture and then compared by
                    // code value, so the current culture has no effect.
                    var result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }
            // When one name runs out first, the shorter remainder sorts first, so "clip" comes
            // before "clip1".
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
