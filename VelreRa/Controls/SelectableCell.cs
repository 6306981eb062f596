/*
 * Renders an order row with a switch bound two-way to the item's IsSelected, next to a grey panel
 * listing the order id, name, address and city. The four strings live in bindable properties on
 * the cell. OnBindingContextChanged copies them into the labels whenever a non-null item arrives,
 * so the labels never read the item directly.
 */
using Xamarin.Forms;

namespace VelreRa.Controls
{
    public class SelectableCell : ViewCell
    {
        /// <summary>
        /// None of the four properties supplies a default, so each reads null until set and its
        /// label then shows nothing.
        /// </summary>
        public static readonly BindableProperty OrderIdProperty =
            BindableProperty.Create(
                "OrderId",
                typeof(string),
                typeof(SelectableCell)
            );

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(
                "Name",
                typeof(string),
                typeof(SelectableCell)
            );

        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(
                "Address",
                typeof(string),
                typeof(SelectableCell)
            );

        public static readonly BindableProperty CityProperty =
            BindableProperty.Create(
                "City",
                typeof(string),
                typeof(SelectableCell)
            );

        /// <summary>
        /// StartAndExpand keeps each label against the panel's left edge.
        /// </summary>
        Label lbOrderId =
            new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };

        Label lbName =
            new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };

        Label lbAddress =
            new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };

        Label lbCity =
            new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };

        public string Name
        {
            set { SetValue(NameProperty, value); }
            get { return (string)GetValue(NameProperty); }
        }

        public string OrderId
        {
            set { SetValue(OrderIdProperty, value); }
            get { return (string)GetValue(OrderIdProperty); }
        }

        public string Address
        {
            set { SetValue(AddressProperty, value); }
            get { return (string)GetValue(AddressProperty); }
        }

        public string City
        {
            set { SetValue(CityProperty, value); }
            get { return (string)GetValue(CityProperty); }
        }

        public SelectableCell()
        {

            // This StackLayout keeps the default vertical orientation, so the four labels stack
            // top to bottom in the order they are added.
            StackLayout horizontal = new StackLayout()
            {
                BackgroundColor = Color.Gray
            };

            horizontal.Children.Add(lbOrderId);
            horizontal.Children.Add(lbName);
            horizontal.Children.Add(lbAddress);
            horizontal.Children.Add(lbCity);


            Grid grid = new Grid
            {
                Padding = 10
            };
            // The Auto column fits the switch, and the Star column gives the panel every remaining
            // unit of width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Switch switch_check = new Switch();

            // The path is resolved against the row item, not the cell, and toggling writes the
            // value back to it.
            switch_check.SetBinding(Switch.IsToggledProperty, "IsSelected");

            grid.Children.Add(switch_check, 0, 0);
            grid.Children.Add(horizontal, 1, 0);

            // Assigning View hands the finished grid to the cell, which then passes its binding
            // context down to it.
            View = grid;
        }

        /// <summary>
        /// The base call runs first so the grid and switch get the new context, and then the four
        /// properties are copied. For example, an item arriving with OrderId "17" and City null
        /// leaves lbOrderId showing 17 and lbCity empty. Values changed afterwards stay unseen
        /// until the next context change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                lbOrderId.Text = OrderId;
                lbName.Text = Name;
                lbAddress.Text = Address;
                lbCity.Text = City;
            }
        }
    }
}
