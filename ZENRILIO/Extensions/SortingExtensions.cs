/*
 * Sorts strings so that digit runs compare by numeric value, placing "file2" before "file10".
 * NaturalComparer splits each string once into text and digit parts, caches that split per string,
 * and compares the parts in order. ToNaturalSort sorts the list in place and disposes its comparer
 * after that single sort.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZENRILIO.Extensions {
    public class NaturalComparer : Comparer<string>, IDisposable {

        private Dictionary<string, string[]> table;
        public NaturalComparer() => table = new Dictionary<string, string[]>();
        public void Dispose() {
            table.Clear();
            table = null;
        }

        public override int Compare(string x, string y) {
            if (x == y)
                return 0;

            string[] x1, y1;

            if (!table.TryGetValue(x, out x1)) {
                // Spaces are removed first, and the capturing group keeps digit runs in the
                // result, so "file10" splits into "file", "10" and an empty trailing part.
                x1 = Regex.Split(x.Replace(" ", ""), "([0-9]+)");
                table.Add(x, x1);
            }

            if (!table.TryGetValue(y, out y1)) {
                y1 = Regex.Split(y.Replace(" ", ""), "([0-9]+)");
                table.Add(y, y1);
            }

            for (int i = 0; i < x1.Length && i < y1.Length; i++) {
                if (x1[i] != y1[i]) {
                    return PartCompare(x1[i], y1[i]);
                }
            }

            if (y1.Length > x1.Length)
                return -1;

            if (x1.Length > y1.Length)
                return 1;

            return 0;
        }

        private static int PartCompare(string left, string right) {
            // Parts that fail int.TryParse, including digit runs too long for int, fall back to
            // ordinary string comparison.
            if (!int.TryParse(left, out int x))
                return left.CompareTo(right);

            if (!int.TryParse(right, out int y))
                return left.CompareTo(right);

            return x.CompareTo(y);
        }
    }

    public static class SortingExtensions {

        public static List<string> ToNaturalSort(this List<string> list) {
            using (NaturalComparer comparer = new NaturalComparer()) {
                list.Sort(comparer);
            }

            return list;
        }
    }
}
