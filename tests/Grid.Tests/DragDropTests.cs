/*
 * Tests row drag and drop on a grid whose ItemsSource is the four-product list and whose view is
 * GridNativeView. xUnit builds a new instance for each test, so every test starts from Olive oil,
 * Cheese, Ham, Wine. Names reads the order of the source list and Rows reads the order drawn in
 * the view, so comparing them shows that a drop reorders the data and the picture alike.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.DataGrid;
using NativeView;
using Xunit;

namespace Grid.Tests
{
    public class DragDropTests
    {
        readonly List<Product> items = GridHost.Products();
        readonly DataGridView grid = new DataGridView { AllowDragDropRows = true };
        readonly GridNativeView view;
        /// <summary>
        /// Counts CompleteRowDragDrop raisings; a refused drop still adds one.
        /// </summary>
        int completed;

        public DragDropTests()
        {
            view = GridHost.Attach(grid, items);
            grid.CompleteRowDragDrop += (s, e) => completed++;
        }

        string Names() => string.Join(",", items.Select(p => p.Name));
        /// <summary>
        /// Skips the header line and keeps each line's text before the first separator, which is
        /// the Name column.
        /// </summary>
        string Rows() => string.Join(",", view.Picture.Split('\n').Skip(1).Select(l => l.Split(" | ")[0]));

        [Fact]
        public void DroppingARowOntoAnotherMovesItsItem()
        {
            Assert.True(grid.CanDragRow(0));
            Assert.True(grid.CanDropRow(0, 2));
            grid.SelectedItem = items[2];
            // Moving visible row 0 onto row 2 turns Olive oil, Cheese, Ham, Wine into Cheese, Ham,
            // Olive oil, Wine, and the selected Ham goes from handle 2 to handle 1.
            grid.Drop(0, 2);
            Assert.Equal("Cheese,Ham,Olive oil,Wine", Names());
            Assert.Equal("Cheese,Ham,Olive oil,Wine", Rows());
            Assert.Equal((1, "Ham"), (grid.SelectedRowHandle, ((Product)grid.SelectedItem).Name));
            Assert.Equal(1, completed);
        }

        [Fact]
        public void ARefusedDropKeepsTheOrderAndStillCompletes()
        {
            grid.DropRow += (s, e) => e.Allow = false;
            grid.Drop(0, 2);
            Assert.Equal("Olive oil,Cheese,Ham,Wine", Names());
            Assert.Equal(1, completed);
        }

        [Fact]
        public void NoDragWhenNotAllowedOrOnAGroupRow()
        {
            grid.AllowDragDropRows = false;
            Assert.False(grid.CanDragRow(1));
            grid.AllowDragDropRows = true;
            grid.GroupColumn = grid.Columns["Country"];
            Assert.False(grid.CanDragRow(0));
            Assert.True(grid.CanDragRow(1));
        }

        [Fact]
        public void UnderSortingOnlyRowsOfEqualSortValuesTakeADrop()
        {
            // Sorted by Country, the rows are Cheese and Wine, then Olive oil and Ham. Ham (3) may
            // drop onto Olive oil (2) because both are Spain, but not onto Cheese (0), which is
            // France.
            grid.Columns["Country"].SortIndex = 0;
            Assert.Equal("Cheese,Wine,Olive oil,Ham", Rows());
            Assert.True(grid.CanDropRow(3, 2));
            Assert.False(grid.CanDropRow(3, 0));
        }

        [Fact]
        public void WithSortedDropsTheRowTakesTheTargetsSortValues()
        {
            grid.Columns["Country"].SortIndex = 0;
            grid.AllowDragDropSortedRows = true;
            Assert.True(grid.CanDropRow(3, 0));
            grid.Drop(3, 0);
            Assert.Equal("France", items.Single(p => p.Name == "Ham").Country);
            Assert.Equal("Ham,Cheese,Wine,Olive oil", Rows());
        }

        [Fact]
        public void MoveItemUnderGroupingMovesTheRowsOfTheHandles()
        {
            grid.GroupColumn = grid.Columns["Country"];
            var done = false;
            // Handles 0 and 1 are Cheese and Wine, drawn at visible indexes 1 and 2 under the
            // France group row, so the view gets (1, 2). MoveRow calls the completion at once, and
            // Cheese lands after Wine in the list.
            grid.MoveItem(0, 1, () => done = true);
            Assert.Equal((1, 2), view.LastMove);
            Assert.True(done);
            Assert.Equal("Olive oil,Ham,Wine,Cheese", Names());
        }
    }
}
