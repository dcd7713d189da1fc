/*
 * Tests the Obrotro core helpers: CommandLineParser filling attributed properties, the Active*
 * query operators keeping their views in step with observable sources, the ConnectProperty relay,
 * and ReverseDictionary's pair removal. Notifying raises PropertyChanged from every setter, even
 * when the value is unchanged, so views that depend on a property re-evaluate. Reloading swaps its
 * whole content and then raises a single Reset, so a view must re-read the entire source instead
 * of applying item-by-item changes. Each test changes a source and then compares the view's
 * contents in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Obrotro;
using Obrotro.Collections;
using Obrotro.ComponentModel;
using Obrotro.Linq;
using Xunit;

namespace Core.Tests
{
    public class CoreLibraryTests
    {
        private sealed class Notifying : INotifyPropertyChanged
        {
            private int _n;
            private bool _open;
            private string _name;

            public event PropertyChangedEventHandler PropertyChanged;

            public int N { get => _n; set { _n = value; Raise(); } }
            public bool Open { get => _open; set { _open = value; Raise(); } }
            public string Name { get => _name; set { _name = value; Raise(); } }

            /// <summary>
            /// A null property name means, by the INotifyPropertyChanged convention, that all
            /// properties changed.
            /// </summary>
            public void RaiseAll() => Raise(null);

            private void Raise([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Changes go through the protected Items list, so no add or remove events fire; the one
        /// Reset raised at the end is the only notice a view gets.
        /// </summary>
        private sealed class Reloading : ObservableCollection<int>
        {
            public Reloading(params int[] items) : base(items)
            {
            }

            public void Reload(params int[] items)
            {
                Items.Clear();
                items.ToList().ForEach(Items.Add);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private sealed class Target
        {
            public string Label { get; set; }
        }

        /// <summary>
        /// The nullable types keep "not given" (null) apart from an explicit false. The setters are
        /// private, yet the tests show the parser still fills these properties.
        /// </summary>
        private sealed class SetupOptions
        {
            [CommandLineParameter(Name = "AcceptTermsOfService", ShortName = "AcceptTos")]
            public bool? AcceptTermsOfService { get; private set; }

            [CommandLineParameter(Name = "DownloadUrl")]
            public string DownloadUrl { get; private set; }

            [CommandLineParameter(Name = "Staging")]
            public bool? Staging { get; private set; }
        }

        private static IEnumerable<int> Ns(IEnumerable<Notifying> items) => items.Select(i => i.N);

        [Fact]
        public void CommandLineParser_FillsPropertiesByNameOrShortName()
        {
            var options = new SetupOptions();
            // "acceptTOS" matches the short name AcceptTos regardless of case. "Customer=x" has
            // the name=value shape but no matching property, so it is unmatched. The bare word
            // "quiet" ends up among the invalid parameters.
            var results = CommandLineParser.Parse(options, new[] { "acceptTOS=true", "DownloadUrl=http://127.0.0.1/get?a=b", "Customer=x", "quiet" });

            Assert.True(options.AcceptTermsOfService);
            Assert.Equal("http://127.0.0.1/get?a=b", options.DownloadUrl);
            // Two arguments match. The URL keeps its own "a=b", which shows the value is
            // everything after the first '='.
            Assert.Equal(2, results.MatchedParameters.Count());
            Assert.Equal(new[] { "Customer=x" }, results.UnmatchedParameters);
            Assert.Equal(new[] { "quiet" }, results.InvalidParameters);
        }

        [Fact]
        public void CommandLineParser_ValueOfWrongTypeIsInvalidAndLeavesPropertyUnset()
        {
            var options = new SetupOptions();
            // "maybe" cannot be read as a bool, so the argument is invalid and Staging stays null.
            var results = CommandLineParser.Parse(options, new[] { "Staging=maybe" });

            Assert.Null(options.Staging);
            Assert.Equal(new[] { "Staging=maybe" }, results.InvalidParameters);
        }

        [Fact]
        public void ActiveWhere_FollowsCapturedValueItemChangesAndAdds()
        {
            var limit = new Notifying { N = 2 };
            var items = new ObservableCollection<Notifying> { new Notifying { N = 1 }, new Notifying { N = 3 }, new Notifying { N = 5 } };
            // The predicate reads limit.N from a captured object, so the view must react to
            // changes on limit as well as on the items.
            var view = items.ActiveWhere(i => i.N > limit.N);
            Assert.Equal(new[] { 3, 5 }, Ns(view));

            limit.N = 4;
            // Raising the limit from 2 to 4 hides the item with N = 3.
            Assert.Equal(new[] { 5 }, Ns(view));

            items[0].N = 9;
            items.Add(new Notifying { N = 7 });
            // The item whose N went from 1 to 9 reappears at its source position, first. The
            // appended 7 comes last.
            Assert.Equal(new[] { 9, 5, 7 }, Ns(view));
        }

        [Fact]
        public void ActiveOrderByDescendingAndGroupBy_StayCurrent()
        {
            var items = new ObservableCollection<Notifying> { new Notifying { N = 1 }, new Notifying { N = 3 }, new Notifying { N = 2 } };
            var descending = items.ActiveOrderByDescending(i => i.N);
            var groups = items.ActiveGroupBy(i => i.N % 2);

            items.Add(new Notifying { N = 5 });

            Assert.Equal(new[] { 5, 3, 2, 1 }, Ns(descending));
            // Group keys follow first appearance in the source: 1 % 2 gives key 1 first, then 2 %
            // 2 gives key 0.
            Assert.Equal(new[] { 1, 0 }, groups.Select(g => g.Key));
            Assert.Equal(new[] { 1, 3, 5 }, Ns(groups[0]));
            Assert.Equal(new[] { 2 }, Ns(groups[1]));
        }

        [Fact]
        public void PropertyRelay_ConvertsAndRelaysWhenPredicateInputChanges()
        {
            var gate = new Notifying { Open = false };
            var source = new Notifying { Name = "first" };
            var target = new Target();

            // The predicate ignores the value it receives and reads gate.Open. The converter
            // upper-cases the relayed string.
            using (source.ConnectProperty("Name", target, "Label", v => gate.Open, v => ((string)v).ToUpperInvariant()))
            {
                // The gate is closed, so nothing has been copied yet.
                Assert.Null(target.Label);

                // Opening the gate changes only what the predicate reads; the relay re-runs.
                gate.Open = true;
                Assert.Equal("FIRST", target.Label);

                source.Name = "second";
                Assert.Equal("SECOND", target.Label);
            }
        }

        [Fact]
        public void ActiveConcat_ReadsBackAListThatWasReloaded()
        {
            var first = new Reloading(1, 2);
            var second = new Reloading(3);
            var view = first.ActiveConcat(second);

            first.Reload(4, 5);
            // The first list's reset is picked up while the second list's content stays at the
            // end: 4, 5 followed by 3.
            Assert.Equal(new[] { 4, 5, 3 }, view);

            second.Reload(6, 7);
            Assert.Equal(new[] { 4, 5, 6, 7 }, view);
        }

        [Fact]
        public void ActiveWhere_KeepsOrderWhenAShownItemMovesOntoAHiddenOne()
        {
            var items = new ObservableCollection<int> { 1, 5, 0, 7 };
            var view = items.ActiveWhere(i => i > 2);

            // The source becomes {1, 5, 7, 0}: the shown 7 lands on the hidden 0's index, and the
            // view still lists 5 before 7.
            items.Move(3, 2);

            Assert.Equal(new[] { 5, 7 }, view);
        }

        [Fact]
        public void ActiveSelectMany_MovesABlockToTheEnd()
        {
            var items = new ObservableCollection<int> { 1, 2, 3 };
            var view = items.ActiveSelectMany(i => new[] { i, i * 10 });

            // The source becomes {2, 3, 1}, so the pair produced by 1 (1 and 10) moves to the end
            // as one block.
            items.Move(0, 2);

            Assert.Equal(new[] { 2, 20, 3, 30, 1, 10 }, view);
        }

        [Fact]
        public void ActiveOrderBy_KeepsSourceOrderForAnAppendedEqualKey()
        {
            var items = new ObservableCollection<Notifying> { new Notifying { N = 1, Name = "a" } };
            var sorted = items.ActiveOrderBy(i => i.N);

            items.Add(new Notifying { N = 1, Name = "b" });

            // The sort is stable: an appended item with an equal key goes after the existing one.
            Assert.Equal(new[] { "a", "b" }, sorted.Select(i => i.Name));
        }

        [Fact]
        public void ActiveExcept_ShowsAReplacedItem()
        {
            var items = new ObservableCollection<int> { 1, 2, 3 };
            var view = items.ActiveExcept(new[] { 2 });

            // Replacing 1 with 4 puts the new value at the replaced item's position, because 4 is
            // not in the excluded set.
            items[0] = 4;

            Assert.Equal(new[] { 4, 3 }, view);
        }

        [Fact]
        public void ActiveIntersect_DropsAnItemEqualUnderTheComparer()
        {
            var second = new ObservableCollection<string> { "A" };
            // Under the case-insensitive comparer "a" matches "A", and "b" has no match. Removing
            // "A" leaves nothing to show.
            var view = new[] { "a", "b" }.ActiveIntersect(second, StringComparer.OrdinalIgnoreCase);

            second.Remove("A");

            Assert.Empty(view);
        }

        [Fact]
        public void ReverseDictionary_RemovesAPairOnlyWhenItsValueMatches()
        {
            // Through this interface the pairs have int keys and string values. A pair whose value
            // differs from the stored one is not removed, and the call returns false.
            ICollection<KeyValuePair<int, string>> names = new ReverseDictionary<string, int> { { 1, "one" } };

            Assert.False(names.Remove(new KeyValuePair<int, string>(1, "two")));
            Assert.True(names.Remove(new KeyValuePair<int, string>(1, "one")));
            Assert.Empty(names);
        }

        [Fact]
        public void PropertyRelay_IgnoresAChangeOfAllProperties()
        {
            var source = new Notifying { Name = "first" };
            var target = new Target();

            using (source.ConnectProperty("Name", target, "Label"))
            {
                // The target keeps the value it was given on connection ("first") after an
                // all-properties notice.
                source.RaiseAll();
                Assert.Equal("first", target.Label);
            }
        }
    }
}
