/*
 * Tests the grid's own logic, using the view only to check drawing. The tests cover columns per
 * AutoGenerateColumnsMode, row handles against visible indexes, selection, gestures, batched
 * updates with RefreshData, pull-to-refresh and load-more, and cell data. Grouped groups the
 * products by Country. Its comment maps visible rows to handles: group rows get negative handles,
 * and data rows take 0 to 3 in group order. The first index passed to the Element gesture calls is
 * a visible index. The static import lets InvalidRowHandle be used unqualified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.DataGrid.Internal;
using Xamarin.Forms;
using Xunit;
using static DevExpress.XamarinForms.DataGrid.DataGridView;

namespace Grid.Tests
{
    public class GridTests
    {
        /// <summary>
        /// Lists every column's FieldName in collection order.
        /// </summary>
        static string Fields(DataGridView grid) => string.Join(",", grid.Columns.Select(c => c.FieldName));

        static DataGridView Grouped(List<Product> items)
        {
            var grid = new DataGridView();
            GridHost.Attach(grid, items);
            grid.GroupColumn = grid.Columns["Country"]; // visible: France -1, Cheese 0, Wine 1, Spain -2, Olive oil 2, Ham 3
            return grid;
        }

        /// <summary>
        /// Price is declared before the source is set. None and Initial keep only it. Add appends
        /// the generated columns, leaving out Price, which already exists. Replace drops it and
        /// uses Product's property order.
        /// </summary>
        [Theory]
        [InlineData(AutoGenerateColumnsMode.None, "Price")]
        [InlineData(AutoGenerateColumnsMode.Initial, "Price")]
        [InlineData(AutoGenerateColumnsMode.Add, "Price,Name,Country,Stock")]
        [InlineData(AutoGenerateColumnsMode.Replace, "Name,Country,Price,Stock")]
        public void DeclaredColumnsMeetGeneratedOnesPerMode(AutoGenerateColumnsMode mode, string fields)
        {
            var grid = new DataGridView { AutoGenerateColumnsMode = mode };
            grid.Columns.Add(new TextColumnBase { FieldName = "Price" });

            grid.ItemsSource = GridHost.Products();

            Assert.Equal(fields, Fields(grid));
        }

        [Fact]
        public void GeneratedColumnsFollowTheItemsSourceAndCanBeVetoed()
        {
            var grid = new DataGridView();
            // Vetoing Stock leaves three columns. A new source with another item type replaces the
            // columns with Item and Amount.
            grid.AutoGeneratingColumn += (s, e) => e.Cancel = e.Column.FieldName == "Stock";
            var view = GridHost.Attach(grid);
            Assert.Equal(new[] { "Name | Country | Price", "Olive oil | Spain | 12" }, view.Picture.Split('\n')[..2]);

            grid.ItemsSource = new[] { new { Item = "Tea", Amount = 2 } };

            Assert.Equal("Item | Amount\nTea | 2", view.Picture);
        }

        [Fact]
        public void RowsAreFoundAndMappedToVisibleIndexes()
        {
            var items = GridHost.Products();
            var grid = Grouped(items);

            // Under grouping, Ham has handle 3: Cheese 0, Wine 1, Olive oil 2, Ham 3. Its visible
            // index is 5, after France, Cheese, Wine, Spain and Olive oil. Visible index 3 is the
            // Spain group row, handle -2, which is Ham's parent. Visible index 6 lies past the
            // last row.
            var ham = grid.FindRowByValue("Name", "Ham");

            Assert.Equal(3, ham);
            Assert.Equal(ham, grid.FindRowByItem(items[2]));
            Assert.Equal(1, grid.FindRow(p => ((Product)p).Price == 15));
            Assert.Equal(5, grid.GetVisibleIndexByRowHandle(ham));
            Assert.Equal(-2, grid.GetRowHandleByVisibleIndex(3));
            Assert.Equal(-2, grid.GetParentRowHandle(ham));
            Assert.Equal(InvalidRowHandle, grid.FindRowByValue("Name", "Tea"));
            Assert.Equal(InvalidRowHandle, grid.FindRowByItem(new Product()));
            Assert.Equal(InvalidRowHandle, grid.GetRowHandleByVisibleIndex(6));
        }

        [Fact]
        public void SelectedHandleAndItemFollowEachOtherAndReportEachNewSourceRowOnce()
        {
            var items = GridHost.Products();
            var grid = new DataGridView();
            GridHost.Attach(grid, items);
            var changes = 0;
            grid.SelectionChanged += (s, e) => changes++;

            // Each step that picks a new row raises SelectionChanged: setting handle 2 makes one,
            // and setting Wine makes two.
            grid.SelectedRowHandle = 2;
            Assert.Same(items[2], grid.SelectedItem);
            grid.SelectedItem = items[3];
            Assert.Equal(3, grid.SelectedRowHandle);
            // Sorting by Price (Cheese 9, Olive oil 12, Wine 15, Ham 30) and then grouping move
            // Wine's handle. The selection stays on Wine, and the count stays at 2.
            grid.ElementTap(-1, 2, DataGridElement.Header); // by Price: Wine moves to 2
            Assert.Same(items[3], grid.GetItem(grid.SelectedRowHandle));
            grid.GroupColumn = grid.Columns["Country"]; // France: Cheese, Wine; Wine moves to 1
            Assert.Equal((1, items[3], 2), (grid.SelectedRowHandle, grid.GetItem(grid.SelectedRowHandle), changes));
            // An item not in the source clears the selection (3). Reselecting Wine makes 4, and
            // filtering Wine out clears the selection again (5).
            grid.SelectedItem = new Product();
            Assert.Equal((InvalidRowHandle, (object)null, 3), (grid.SelectedRowHandle, grid.SelectedItem, changes));
            grid.SelectedItem = items[3];
            grid.FilterString = "[Price] > 20"; // Wine filtered out

            Assert.Equal((InvalidRowHandle, (object)null, 5), (grid.SelectedRowHandle, grid.SelectedItem, changes));
        }

        [Fact]
        public void WithoutSelectionNoRowStaysSelected()
        {
            var grid = new DataGridView { AllowSelection = false };
            GridHost.Attach(grid);

            // With AllowSelection false, none of the three ways selects a row.
            grid.SelectedRowHandle = 1;
            grid.ElementTap(2, 0, DataGridElement.Row);
            grid.SelectedItem = grid.GetItem(0);

            Assert.Equal((InvalidRowHandle, (object)null), (grid.SelectedRowHandle, grid.SelectedItem));
        }

        [Fact]
        public void TapSelectsTheRowRunsTheCommandAndRaisesTap()
        {
            var items = GridHost.Products();
            var grid = new DataGridView();
            GridHost.Attach(grid, items);
            object commandItem = null;
            DataGridGestureEventArgs tap = null;
            grid.RowTapCommand = new Command(p => commandItem = p);
            grid.Tap += (s, e) => tap = e;

            // The tap at row 1, column 2 selects handle 1, passes Cheese to the command and raises
            // Tap with Price as the field.
            grid.ElementTap(1, 2, DataGridElement.Row);

            Assert.Equal(1, grid.SelectedRowHandle);
            Assert.Same(items[1], commandItem);
            Assert.Equal((1, "Price", DataGridElement.Row, (object)items[1]), (tap.RowHandle, tap.FieldName, tap.Element, tap.Item));
        }

        [Fact]
        public void HeaderGroupRowAndEmptySpaceTapsRaiseTapWithoutSelecting()
        {
            var grid = Grouped(GridHost.Products());
            var taps = new List<(int, string, DataGridElement)>();
            grid.Tap += (s, e) => taps.Add((e.RowHandle, e.FieldName, e.Element));

            // Header taps report InvalidRowHandle. The group row at visible index 3 reports
            // Spain's handle -2 with no field. Row 9 lies past the rows, so it reports
            // InvalidRowHandle but keeps column 1's Country. None of these select.
            grid.ElementTap(-1, 0, DataGridElement.Header);
            grid.ElementTap(3, -1, DataGridElement.GroupRow);
            grid.ElementTap(9, 1, DataGridElement.Row);

            Assert.Equal(new[] { (InvalidRowHandle, "Name", DataGridElement.Header), (-2, null, DataGridElement.GroupRow), (InvalidRowHandle, "Country", DataGridElement.Row) }, taps);
            Assert.Equal(InvalidRowHandle, grid.SelectedRowHandle);
        }

        [Fact]
        public void OtherGesturesReportTheElementByTheRules()
        {
            var grid = new DataGridView();
            GridHost.Attach(grid);
            var seen = new List<string>();
            EventHandler<DataGridGestureEventArgs> Log(string name) => (s, e) => seen.Add($"{name} {e.RowHandle} {e.FieldName} {e.Element}");
            grid.TapConfirmed += Log("confirmed");
            grid.DoubleTap += Log("double");
            grid.LongPress += Log("long");

            // TapConfirmed on the header keeps Header. DoubleTap at the same place is reported as
            // a Row, unless column 9 is out of range, which keeps Header with an empty field. In
            // this ungrouped grid, the GroupRow press at 2 is reported as a Row. Row -1 gives
            // InvalidRowHandle.
            grid.ElementTapConfirmed(1, 0, DataGridElement.Header);
            grid.ElementDoubleTap(1, 0, DataGridElement.Header);
            grid.ElementDoubleTap(1, 9, DataGridElement.Header);
            grid.ElementLongPress(2, 1, DataGridElement.GroupRow);
            grid.ElementLongPress(-1, 1, DataGridElement.Header);

            Assert.Equal(new[] { "confirmed 1 Name Header", "double 1 Name Row", "double 1  Header", "long 2 Country Row", $"long {InvalidRowHandle} Country Header" }, seen);
        }

        [Fact]
        public void NestedUpdatesHoldTheRedrawUntilTheLastEndAndRefreshDataRereadsTheSource()
        {
            var grid = new DataGridView();
            var view = GridHost.Attach(grid);
            var rebuilds = view.RebuildCount;
            var items = GridHost.Products();

            // Nested updates redraw only when the outer EndUpdate runs. RefreshData then rereads
            // the list mutated after assignment, and Tea's null Stock draws as empty text.
            grid.BeginUpdate();
            grid.BeginUpdate();
            grid.ItemsSource = items;
            items.Add(new Product { Name = "Tea", Country = "India", Price = 4 });
            grid.RefreshData();
            grid.EndUpdate();
            Assert.Equal(rebuilds, view.RebuildCount);
            Assert.DoesNotContain("Tea", view.Picture);
            grid.EndUpdate();
            Assert.Equal(rebuilds + 1, view.RebuildCount);
            Assert.EndsWith("Tea | India | 4 | ", view.Picture);

            items.Add(new Product { Name = "Rice", Country = "Italy", Price = 2 });
            // Outside an update, RefreshData redraws at once.
            grid.RefreshData();

            Assert.EndsWith("Rice | Italy | 2 | ", view.Picture);
        }

        [Fact]
        public void PullToRefreshAndLoadMoreRaiseTheirEventsAndRunTheirCommands()
        {
            var grid = new DataGridView();
            var log = new List<string>();
            grid.PullToRefresh += (s, e) => log.Add("pull " + grid.IsRefreshing);
            grid.PullToRefreshCommand = new Command(() => log.Add("pull command"));
            grid.LoadMore += (s, e) => log.Add("more " + grid.IsRefreshing);
            grid.LoadMoreCommand = new Command(() => log.Add("more command"));

            // IsRefreshing is true when each event fires, before its command runs. It is reset in
            // between so that the load-more entry shows StartLoadMore setting it.
            grid.StartPullToRefresh();
            grid.IsRefreshing = false;
            grid.StartLoadMore();

            Assert.Equal(new[] { "pull True", "pull command", "more True", "more command" }, log);
        }

        [Fact]
        public void CellDataIsFilledForAVisibleIndexAndImageColumnsGiveImageSources()
        {
            var items = GridHost.Products();
            var grid = new DataGridView();
            grid.Columns.Add(new ImageColumn { FieldName = "Name" });
            grid.Columns.Add(new TextColumnBase { FieldName = "Price" });
            GridHost.Attach(grid, items);
            grid.SelectedRowHandle = 2;
            // The output "2: 30 (Int32)" shows that Value is the raw int and that the incoming
            // DisplayText was "30".
            grid.CustomizeCellDisplayText += (s, e) => e.DisplayText = $"{e.Index.RowHandle}: {e.DisplayText} ({e.Value.GetType().Name})";
            var reused = new CellData();

            // Visible index 2 fills the passed instance with Ham's Price, item and selection,
            // since handle 2 is selected. Index 9 returns the same instance with its old value. A
            // null instance gets a new one.
            var cell = grid.UpdateOrCreateCellData(2, "Price", reused);

            Assert.Same(reused, cell);
            Assert.Equal(((object)30, (object)items[2], true, "2: 30 (Int32)"), (cell.Value, cell.Item, cell.IsSelected, cell.DisplayText));
            Assert.Same(cell, grid.UpdateOrCreateCellData(9, "Price", cell));
            Assert.Equal(30, cell.Value);
            Assert.False(grid.UpdateOrCreateCellData(0, "Price", null).IsSelected);
            // An ImageColumn turns Ham's text into a FileImageSource naming that text.
            Assert.Equal("Ham", Assert.IsType<FileImageSource>(((ICellDataProvider)grid).GetValue("Name", 2)).File);
        }

        /// <summary>
        /// Calling Initializer.Init must throw nothing.
        /// </summary>
        [Fact]
        public void InitializerRuns() => Assert.Null(Record.Exception(Initializer.Init));
    }
}
