/*
 * Checks the order and product list cells: each one shows its bound strings as a column of labels
 * beside a switch, and the switch stays in step with the item's IsSelected in both directions.
 * Order is the binding source for both cells. It raises PropertyChanged for IsSelected so that
 * edits to the item reach the switch.
 */
using System.ComponentModel;
using System.Linq;
using VelreRa.Controls;
using Xamarin.Forms;
using Xunit;

namespace VelreRa.Tests
{
    public class Order : INotifyPropertyChanged
    {
        bool isSelected;
        public string OrderId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
        public bool IsSelected
        {
            get { return isSelected; }
            // Raises on every set, whether the value is equal or not. Only IsSelected notifies, so
            // the string properties are read once when bound.
            set { isSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected))); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    [Collection("Android")]
    public class CellTests
    {
        /// <summary>
        /// Starts the Android head so each cell test runs on a fresh app and device state.
        /// </summary>
        public CellTests() { AppStart.Run(); }

        /// <summary>
        /// The cell's view is a Grid whose child 0 is the switch and child 1 a StackLayout of
        /// labels in display order.
        /// </summary>
        static string[] Texts(ViewCell cell) =>
            ((StackLayout)((Grid)cell.View).Children[1]).Children.Cast<Label>().Select(l => l.Text).ToArray();

        static Switch SwitchOf(ViewCell cell) => (Switch)((Grid)cell.View).Children[0];

        static void AssertSwitchFollowsItem(ViewCell cell, Order order)
        {
            // Toggling the switch must write to the item, and clearing the item must turn the
            // switch off, which needs a two-way binding.
            SwitchOf(cell).IsToggled = true;
            Assert.True(order.IsSelected);
            order.IsSelected = false;
            Assert.False(SwitchOf(cell).IsToggled);
        }

        [Fact]
        public void SelectableCellShowsTheOrderAndBindsTheSwitch()
        {
            var cell = new SelectableCell();
            cell.SetBinding(SelectableCell.OrderIdProperty, "OrderId");
            cell.SetBinding(SelectableCell.NameProperty, "Name");
            cell.SetBinding(SelectableCell.AddressProperty, "Address");
            cell.SetBinding(SelectableCell.CityProperty, "City");
            var order = new Order { OrderId = "P-17", Name = "Ana Ruiz", Address = "Calle Mayor 3", City = "Madrid" };

            cell.BindingContext = order;

            // Labels read top to bottom: id, name, address, city.
            Assert.Equal(new[] { "P-17", "Ana Ruiz", "Calle Mayor 3", "Madrid" }, Texts(cell));
            AssertSwitchFollowsItem(cell, order);
        }

        [Fact]
        public void ProductSelectableCellShowsNameAboveCodeAndBindsTheSwitch()
        {
            var cell = new ProductSelectableCell();
            cell.SetBinding(ProductSelectableCell.ProductNameProperty, "ProductName");
            cell.SetBinding(ProductSelectableCell.ProductCodeProperty, "ProductCode");
            var product = new Order { ProductName = "Aceite", ProductCode = "AC-01" };

            cell.BindingContext = product;

            Assert.Equal(new[] { "Aceite", "AC-01" }, Texts(cell));
            AssertSwitchFollowsItem(cell, product);
        }

        [Fact]
        public void NullContextKeepsThePreviousText()
        {
            var cell = new ProductSelectableCell();
            cell.SetBinding(ProductSelectableCell.ProductNameProperty, "ProductName");
            cell.BindingContext = new Order { ProductName = "Aceite" };

            // The test expects a null context to leave the last text shown rather than clear it.
            cell.BindingContext = null;

            Assert.Equal("Aceite", Texts(cell)[0]);
        }
    }
}
