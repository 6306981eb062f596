/*
 * Drives grid sorting, grouping and summaries and asserts on the view's text picture, where each
 * line is a row and cells are joined by " | ". Group rows render as [-] or [+] followed by their
 * header and any group summary text. Row handles count group rows and data rows together. The
 * total summary tests also check which view update the first and later summaries trigger, and when
 * the panel is shown.
 */
using System.Linq;
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.DataGrid.Internal;
using NativeView;
using Xunit;

namespace Grid.Tests
{
    public class SortingGroupingTests
    {
        /// <summary>
        /// Drops the header line so that index 0 is the first group or data row.
        /// </summary>
        static string[] Rows(GridNativeView view) => view.Picture.Split('\n')[1..];

        static GridColumnSummary Summary(string field, SummaryType type) => new GridColumnSummary { FieldName = field, Type = type };

        [Fact]
        public void SortIndexOrdersRowsOnceAttachedAndAHeaderTapSortsByThatColumn()
        {
            var grid = new DataGridView { ItemsSource = GridHost.Products() };
            // SortIndex is set before the view exists, and the first picture must already be
            // sorted.
            grid.Columns["Price"].SortIndex = 0;
            var view = GridNativeView.Attach(grid);
            // Ascending by Price, as the prices 9, 12, 15 and 30 in the grouped picture show.
            Assert.Equal(new[] { "Cheese", "Olive oil", "Wine", "Ham" }, Rows(view).Select(r => r.Split(" | ")[0]));

            // A tap on the header of column 0, Name, sorts by Name alone: the Price sort is
            // cleared to -1 rather than kept as a second key.
            grid.ElementTap(-1, 0, DataGridElement.Header);
            Assert.Equal(new[] { "Cheese", "Ham", "Olive oil", "Wine" }, Rows(view).Select(r => r.Split(" | ")[0]));
            Assert.Equal(-1, grid.Columns["Price"].SortIndex);
        }

        [Fact]
        public void GroupColumnShowsGroupRowsThatATapCollapsesAndExpands()
        {
            var grid = new DataGridView();
            var view = GridHost.Attach(grid);
            grid.GroupColumn = grid.Columns["Country"];
            // Groups follow Country order, with France first, and Cheese has no Stock, so its last
            // cell is blank. Handles run 0 for France, 1 and 2 for its rows, 3 for Spain, and 4
            // and 5 for its rows.
            Assert.Equal(new[] { "[-] Country: France", "Cheese | France | 9 | ", "Wine | France | 15 | 8",
                "[-] Country: Spain", "Olive oil | Spain | 12 | 3", "Ham | Spain | 30 | 1" }, Rows(view));

            var provider = (IGridDataProvider)grid;
            var cached = provider.GetGroupRowData(0, null);
            // Passing the earlier object back makes the provider refill and return that same
            // instance for handle 3 instead of building a new one.
            Assert.Same(cached, provider.GetGroupRowData(3, cached));
            Assert.Equal(("Country: Spain", "Spain", false), (cached.GroupText, (string)cached.Value, cached.IsCollapsed));

            // Tapping group row 3 collapses Spain, so its two rows vanish and its header shows
            // [+].
            grid.ElementTap(3, 0, DataGridElement.GroupRow);
            Assert.Equal("[+] Country: Spain", Rows(view).Last());
            Assert.True(provider.GetGroupRowData(3, null).IsCollapsed);
            grid.ElementTap(3, 0, DataGridElement.GroupRow);
            // The second tap expands it again, giving two group rows and four data rows.
            Assert.Equal(6, grid.RowCount);
        }

        [Fact]
        public void GroupRowHeaderUsesTheCaptionAndTheColumnsGroupFormat()
        {
            var grid = new DataGridView();
            GridHost.Attach(grid);
            var country = grid.Columns["Country"];
            country.Caption = "Land";
            // {0} takes the caption and {1} the group value, which gives "Spain (Land)".
            country.GroupCaptionDisplayFormat = "{1} ({0})";
            grid.GroupColumn = country;

            Assert.Equal("Spain (Land)", ((IGridDataProvider)grid).GetGroupRowData(3, null).GroupText);
        }

        [Fact]
        public void GroupSummariesShowInGroupRowsAndFollowRefreshedData()
        {
            var items = GridHost.Products();
            var grid = new DataGridView();
            var view = GridHost.Attach(grid, items);
            grid.GroupColumn = grid.Columns["Country"];
            grid.GroupSummaries.Add(Summary("Name", SummaryType.Count));
            grid.GroupSummaries.Add(Summary("Stock", SummaryType.Sum));
            // Count=2 counts Olive oil and Ham, and Sum=4 adds their stocks, 3 and 1.
            Assert.Equal("[-] Country: Spain  Count=2; Sum=4", Rows(view)[3]);

            items[0].Stock = 10;
            // After the edit, RefreshData brings the group summary up to date: Spain's Sum goes
            // from 4 to 11 as the edited item's stock goes from 3 to 10.
            grid.RefreshData();
            Assert.Equal("[-] Country: Spain  Count=2; Sum=11", Rows(view)[3]);
        }

        [Fact]
        public void GroupSummaryWithoutValueIsLeftOut()
        {
            var grid = new DataGridView();
            GridHost.Attach(grid);
            grid.GroupColumn = grid.Columns["Name"];
            grid.GroupSummaries.Add(Summary("Name", SummaryType.Count));
            grid.GroupSummaries.Add(Summary("Stock", SummaryType.Sum));

            // Group 0 is Cheese, which has no Stock, so the Sum summary has nothing to show and
            // only Count=1 remains, with no separator.
            Assert.Equal("Count=1", ((IGridDataProvider)grid).GetGroupRowData(0, null).Summary);
        }

        [Fact]
        public void FirstTotalSummaryLaysOutThePanelAndLaterOnesRefreshValues()
        {
            var grid = new DataGridView();
            var view = GridHost.Attach(grid);
            grid.TotalSummaries.Add(Summary("Price", SummaryType.Sum));
            // The first total summary lays out the panel once and does not count as a values
            // refresh.
            Assert.Equal((1, 0), (view.TotalSummaryPanelUpdateCount, view.TotalSummariesUpdateCount));
            Assert.True(grid.IsTotalSummaryVisible);

            grid.TotalSummaries.Add(Summary("Price", SummaryType.Max));
            // A second summary only refreshes values, and the panel count stays at 1.
            Assert.Equal((1, 1), (view.TotalSummaryPanelUpdateCount, view.TotalSummariesUpdateCount));
            var provider = (IGridDataProvider)grid;
            // Column 2 is Price, and Sum=66 is 9 + 12 + 15 + 30 with no filter applied. Column 0
            // has no summary, so its list is empty.
            Assert.Equal(new[] { "Sum=66", "Max=30" }, provider.GetTotalSummary(2));
            Assert.Empty(provider.GetTotalSummary(0));
        }

        [Theory]
        [InlineData(VisibilityState.Default, false, false)]
        [InlineData(VisibilityState.Always, false, true)]
        [InlineData(VisibilityState.Never, true, false)]
        public void TotalSummaryPanelFollowsTotalSummaryVisibility(VisibilityState visibility, bool withSummary, bool visible)
        {
            // The grid is never attached, so visibility here comes only from the setting and the
            // summary count. Always shows the panel with no summary, and Never hides it even when
            // one exists.
            var grid = new DataGridView { TotalSummaryVisibility = visibility };
            if(withSummary)
                grid.TotalSummaries.Add(Summary("Price", SummaryType.Sum));

            Assert.Equal(visible, grid.IsTotalSummaryVisible);
        }
    }
}
