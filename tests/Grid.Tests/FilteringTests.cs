/*
 * Tests filtering over the four GridHost products: FilterString and FilterExpression, auto-filter
 * row values, merging and clearing column criteria, and a filter that cannot be evaluated. Each
 * test builds its own grid. Names reads the first drawn column after the header from the view's
 * Picture, so each assertion shows which rows remain and in what order.
 */
using System.Linq;
using DevExpress.XamarinForms.Core.Filtering;
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.DataGrid.Internal;
using NativeView;
using Xamarin.Forms;
using Xunit;

namespace Grid.Tests
{
    public class FilteringTests
    {
        static string Names(GridNativeView view) => string.Join(",", view.Picture.Split('\n').Skip(1).Select(l => l.Split(" | ")[0]));

        [Fact]
        public void FilterStringShowsOnlyMatchingRowsAndFollowsFilterExpression()
        {
            var grid = new DataGridView();
            var view = GridHost.Attach(grid);

            // Olive oil 12, Ham 30 and Wine 15 pass; Cheese 9 drops out. FilterExpression and
            // ActualFilterString both carry the same text.
            grid.FilterString = "[Price] > 10";
            Assert.Equal("Olive oil,Ham,Wine", Names(view));
            Assert.Equal(3, ((IGridDataProvider)grid).VisibleRowCount);
            Assert.Equal(("[Price] > 10", "[Price] > 10"), (grid.FilterExpression.ToString(), grid.ActualFilterString));

            // Setting the expression rewrites FilterString, and "< 10" keeps only Cheese.
            grid.FilterExpression = CriteriaOperator.TryParse("[Price] < 10");
            Assert.Equal(("[Price] < 10", "Cheese"), (grid.FilterString, Names(view)));

            grid.FilterString = "";
            Assert.Equal(4, grid.RowCount);
        }

        [Fact]
        public void FilterRowValueFiltersItsColumnAndHidingTheRowClearsIt()
        {
            var grid = new DataGridView { ShowAutoFilterRow = true };
            var view = GridHost.Attach(grid);

            ((IGridDataProvider)grid).SetCellValue("Country", DataGridView.AutoFilterRowHandle, "ai");
            Assert.Equal("Olive oil,Ham", Names(view));
            Assert.Equal(("[Country] Like '%ai%'", ""), (grid.ActualFilterString, grid.FilterString));

            // Hiding the row sets the column's filter value to null and removes its criterion.
            grid.ShowAutoFilterRow = false;
            Assert.Equal((4, null, ""), (grid.RowCount, grid.Columns["Country"].AutoFilterValue, grid.ActualFilterString));
        }

        /// <summary>
        /// For an AutoCompleteColumn, "Spai" must equal a whole value, so no row passes. For Price,
        /// "12" matches Olive oil's 12.
        /// </summary>
        [Theory]
        [InlineData("Country", "Spai", "")]
        [InlineData("Price", "12", "Olive oil")]
        public void FilterRowOfAnAutoCompleteOrNumberColumnMatchesEqualValues(string field, string typed, string names)
        {
            var grid = new DataGridView { ShowAutoFilterRow = true };
            grid.Columns.Add(new TextColumnBase { FieldName = "Name" });
            grid.Columns.Add(field == "Price" ? new TextColumnBase { FieldName = field } : new AutoCompleteColumn { FieldName = field });
            var view = GridHost.Attach(grid);

            ((IGridDataProvider)grid).SetCellValue(field, DataGridView.AutoFilterRowHandle, typed);
            Assert.Equal(names, Names(view));
        }

        [Fact]
        public void CancellingAFilterRowEditPutsTheOldValueBack()
        {
            var grid = new DataGridView { ShowAutoFilterRow = true };
            var view = GridHost.Attach(grid);
            // "e" keeps Olive oil, Cheese and Wine. Typing "Ham" in the open editor filters live,
            // and cancelling restores "e" and its rows.
            grid.Columns["Name"].AutoFilterValue = "e";

            grid.OpenEditor(DataGridView.AutoFilterRowHandle, "Name");
            ((Entry)view.Editor).Text = "Ham";
            Assert.Equal("Ham", Names(view));

            grid.CloseEditor(false);
            Assert.Equal(("e", "Olive oil,Cheese,Wine"), (grid.Columns["Name"].AutoFilterValue, Names(view)));
        }

        [Fact]
        public void MergeColumnFiltersReplacesOneColumnsCriterionAndClearingDropsThem()
        {
            var grid = new DataGridView();
            var view = GridHost.Attach(grid);
            grid.FilterString = "[Price] > 1 And [Country] = 'France'";

            // The Country criterion is replaced in place while Price > 1 stays, which leaves
            // Spain's Olive oil and Ham. The next merge likewise swaps only the Price part.
            grid.MergeColumnFilters(CriteriaOperator.TryParse("[Country] = 'Spain'"));
            Assert.Equal(("[Price] > 1 And [Country] = 'Spain'", "Olive oil,Ham"), (grid.FilterString, Names(view)));
            grid.MergeColumnFilters("[Price] > 20");
            Assert.Equal("[Price] > 20 And [Country] = 'Spain'", grid.FilterString);

            grid.ClearColumnFilter("Price");
            Assert.Equal("[Country] = 'Spain'", grid.FilterString);
            grid.Columns["Name"].AutoFilterValue = "Ham";
            // ClearFilter empties FilterString and also removes the auto-filter value set on Name,
            // so all four rows return.
            grid.ClearFilter();
            Assert.Equal(("", "", 4), (grid.FilterString, grid.ActualFilterString, grid.RowCount));
        }

        [Fact]
        public void FilterWhoseEvaluationFailsLeavesTheGridUnfiltered()
        {
            var grid = new DataGridView();
            GridHost.Attach(grid);

            // Foo names no known function, so evaluation fails and all four rows stay.
            grid.FilterString = "Foo([Price]) > 1";
            Assert.Equal(4, grid.RowCount);
        }
    }
}
