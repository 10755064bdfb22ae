/*
 * Exercises three collection types: a keyed set whose keys come from an IMapper and compare
 * through a given comparer, a dictionary table searched with an IEquatable probe, and a live range
 * view over a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core.Collections;
using Xunit;

namespace VALNOTEC.Core.Tests
{
    public class CollectionTests
    {
        private sealed class NameOf : IMapper<KeyValuePair<string, int>, string>
        {
            public string Map(KeyValuePair<string, int> source) => source.Key;
        }

        [Fact]
        public void KeyedSetKeepsOneItemPerKey()
        {
            // NameOf takes each pair's key, and the comparer ignores case, so Main, MAIN and main
            // all name one slot.
            var set = new KeyedSet<string, KeyValuePair<string, int>>(new NameOf(), StringComparer.OrdinalIgnoreCase);
            set.Add(new KeyValuePair<string, int>("Main", 1));
            set.Add(new KeyValuePair<string, int>("Backup", 2));

            Assert.Equal(1, set["MAIN"].Value);
            // Put on an existing key returns false and, as the later read of 1 shows, leaves the
            // stored item unchanged, while Add on that key throws.
            Assert.False(set.Put(new KeyValuePair<string, int>("main", 3)));
            Assert.Throws<DuplicateKeyException>(() => set.Add(new KeyValuePair<string, int>("MAIN", 4)));
            Assert.Equal(1, set["Main"].Value);
            Assert.True(set.Remove("backup"));
            Assert.False(set.Contains("Backup"));
            Assert.Equal(new[] { "Main" }, set.Select(item => item.Key));
        }

        // Equal strings hash alike whatever their case, but only the same case is the same value.
        private sealed class CaseSensitiveSameHash : IEqualityComparer<string>
        {
            public bool Equals(string x, string y) => string.Equals(x, y, StringComparison.Ordinal);
            public int GetHashCode(string obj) => obj.ToUpperInvariant().GetHashCode();
        }

        /// <summary>
        /// Probe that matches any case; its hash agrees with CaseSensitiveSameHash, so it finds
        /// both Alpha and ALPHA even though that comparer tells them apart.
        /// </summary>
        private struct AnyCase : IEquatable<string>
        {
            public string Text;
            public bool Equals(string other) => string.Equals(Text, other, StringComparison.OrdinalIgnoreCase);
            public override int GetHashCode() => Text.ToUpperInvariant().GetHashCode();
        }

        [Fact]
        public void DictionaryTableFindAllYieldsEveryMatch()
        {
            var table = new DictionaryTable<string>(new CaseSensitiveSameHash());
            int first = table.Add("Alpha");
            table.Add("Beta");
            // ALPHA gets its own key because the table's comparer is case sensitive.
            int second = table.Add("ALPHA");

            var found = table.FindAll(new AnyCase { Text = "alpha" }).Select(item => item.Key).OrderBy(key => key);

            Assert.Equal(new[] { first, second }.OrderBy(key => key), found);
            Assert.Empty(table.FindAll(new AnyCase { Text = "gamma" }));
        }

        [Fact]
        public void RangeIsALiveViewOfPartOfAList()
        {
            var list = new List<int> { 0, 1, 2, 3, 4, 5 };
            // IndexRange(2, 5) covers indexes 2, 3 and 4, because the end is exclusive, which
            // gives three items.
            IList<int> range = list.Range(new IndexRange(2, 5));

            Assert.Equal(new[] { 2, 3, 4 }, range);
            range[0] = 20;
            Assert.Equal(20, list[2]);
            Assert.Equal(3, range.ToCounted().Count);
            Assert.Throws<ArgumentOutOfRangeException>(() => range[3]);
        }
    }
}
