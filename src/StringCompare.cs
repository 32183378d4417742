/*
 * Natural-order string comparison that returns a negative, zero or positive value like a comparer.
 * Compare walks both strings in step, comparing letters case-insensitively and handing each pair
 * of digit runs to CompareNum. CompareNum measures both runs with ScanNumEnd and compares them by
 * value, then moves the indexes to each run's last digit so the loop's increment steps past it.
 */
using UnityEngine;

public class StringCompare : MonoBehaviour
{
    public static int Compare(string s1, string s2)
    {
        // Null sorts before everything, then the empty string sorts before any non-empty one.
        if (s1 == null && s2 == null) return 0;
        else if (s1 == null) return -1;
        else if (s2 == null) return 1;

        if (s1.Equals(string.Empty) && s2.Equals(string.Empty)) return 0;
        else if (s1.Equals(string.Empty)) return -1;
        else if (s2.Equals(string.Empty)) return 1;

        bool s1IsLetterOrDigit = char.IsLetterOrDigit(s1, 0);
        bool s2IsLetterOrDigit = char.IsLetterOrDigit(s2, 0);

        // If only one first character is a letter or digit, the string that starts with a symbol
        // sorts first.
        if (s1IsLetterOrDigit && !s2IsLetterOrDigit) return 1;
        else if ((!s1IsLetterOrDigit && s2IsLetterOrDigit)) return -1;

        int i = 0, j = 0, charComparison = 0;

        do
        {
            bool s1IsDigit = char.IsDigit(s1, i), s2IsDigit = char.IsDigit(s2, j);

            if (s1IsDigit == false && s2IsDigit == false)
            {
                bool s1IsLetter = char.IsLetter(s1, i), s2IsLetter = char.IsLetter(s2, j);

                if ((s1IsLetter && s2IsLetter) || (!s1IsLetter && !s2IsLetter))
                {
                    if (s1IsLetter && s2IsLetter) charComparison = char.ToLower(s1[i]).CompareTo(char.ToLower(s2[j]));
                    else charComparison = s1[i].CompareTo(s2[j]);

                    if (charComparison != 0) return charComparison;
                }
                else if (!s1IsLetter && s2IsLetter) return -1;
                else if (s1IsLetter && !s2IsLetter) return 1;
            }
            else if (s1IsDigit && s2IsDigit)
            {
                charComparison = CompareNum(s1, ref i, s2, ref j);
                if (charComparison != 0) return charComparison;
            }
            else if (s1IsDigit) return -1;
            else if (s2IsDigit) return 1;

            i++; j++;

            if (i >= s1.Length && j >= s2.Length) return 0;
            else if (i >= s1.Length) return -1;
        }
        while (j < s2.Length);

        return 1;
    }

    private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
    {
        int nzStart1 = i1, nzStart2 = i2;
        int end1 = i1, end2 = i2;

        ScanNumEnd(s1, i1, ref end1, ref nzStart1);
        ScanNumEnd(s2, i2, ref end2, ref nzStart2);

        int start1 = i1;
        i1 = end1 - 1;

        int start2 = i2;
        i2 = end2 - 1;

        int nzLength1 = end1 - nzStart1;
        int nzLength2 = end2 - nzStart2;

        // More significant digits means a larger number. For example, "file10" against "file9"
        // compares 2 digits with 1 and returns 1.
        if (nzLength1 < nzLength2) return -1;
        else if (nzLength1 > nzLength2) return 1;

        for (int i = nzStart1, j = nzStart2; i <= i1; i++, j++)
        {
            int result = s1[i].CompareTo(s2[j]);
            if (result != 0)
            {
                return result;
            }
        }

        int length1 = end1 - start1;
        int length2 = end2 - start2;

        // When the values are equal, the run with more leading zeros sorts first, so "007" comes
        // before "7".
        if (length1 == length2) return 0;
        if (length1 > length2) return -1;

        return 1;
    }

    private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
    {
        nzStart = start;
        end = start;

        bool countZeros = true;

        while (char.IsDigit(s, end))
        {
            // Leading zeros move nzStart forward, so "0042" ends with nzStart two past start and
            // end four past it.
            if (countZeros && s[end].Equals('0'))
            {
                nzStart++;
            }
            else countZeros = false;

            end++;

            if (end >= s.Length)
            {
                break;
            }
        }
    }
}
