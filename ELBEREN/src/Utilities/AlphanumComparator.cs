/*
 * Walks both strings with separate indexes, because a digit run can be a different length in each.
 * Digit runs are compared as whole numbers without parsing, so runs of any length work; all other
 * characters are compared one at a time.
 */
using System;
using System.Collections;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// Orders names so that runs of digits compare by their number: "Room 2" before "Room 10".
    /// Other characters compare case-insensitively; null sorts first.
    /// </summary>
    public class AlphanumComparator : IComparer
    {
        public int Compare(object x, object y)
        {
            string a = x?.ToString(), b = y?.ToString();
            // Values that are not strings are compared by their ToString text.
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;

            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int startA = i, startB = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string numberA = a.Substring(startA, i - startA).TrimStart('0'), numberB = b.Substring(startB, j - startB).TrimStart('0');
                    // Leading zeros are trimmed first, so the shorter run is the smaller number:
                    // "007" against "10" becomes "7" against "10", and 1 < 2 gives -1. "07" and
                    // "7" compare equal, and the walk goes on.
                    int result = numberA.Length != numberB.Length ? numberA.Length.CompareTo(numberB.Length) : string.CompareOrdinal(numberA, numberB);
                    if (result != 0)
                        return result;
                }
                else
                {
                    int result = string.Compare(a[i].ToString(), b[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }
            // When one string runs out first, the one with less left sorts first, so "Room" comes
            // before "Room 2".
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}
