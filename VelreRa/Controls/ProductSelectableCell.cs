/*
 * Displays a list row with a switch on the left and a grey panel showing a product's name and code
 * on the right. The switch is bound two-way to the row item's IsSelected. The label texts are
 * copied from the ProductName and ProductCode bindable properties each time the cell's binding
 * context changes to a non-null item.
 */
using Xamarin.Forms;

namespace VelreRa.Controls
{
    class ProductSelectableCell : ViewCell
    {
        /// <summary>
        /// No default value is given, so ProductCode reads null until it is set, and lblCode then
        /// shows no text.
        /// </summary>
        public static readonly BindableProperty ProductCodeProperty =
            BindableProperty.Create(
                "ProductCode",
                typeof(string),
                typeof(ProductSelectableCell)
            );

        //Nombre del producto
        public static readonly BindableProperty ProductNameProperty =
            BindableProperty.Create(
                "ProductName",
                typeof(string),
                typeof(ProductSelectableCell)
            );


        /// <summary>
        /// EndAndExpand pushes the label to the panel's right edge, while the text starts at the
        /// label's left.
        /// </summary>
        Label lblName =
            new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };

        Label lblCode =
            new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };

        public string ProductCode
        {
            set { SetValue(ProductCodeProperty, value); }
            get { return (string)GetValue(ProductCodeProperty); }
        }

        public string ProductName
        {
            set { SetValue(ProductNameProperty, value); }
            get { return (string)GetValue(ProductNameProperty); }
        }

        public ProductSelectableCell()
        {

            StackLayout horizontal = new StackLayout()
            {
                BackgroundColor = Color.Gray
            };

            horizontal.Children.Add(lblName);
            horizontal.Children.Add(lblCode);


            Grid grid = new Grid
            {
                Padding = 10
            };
            // Column 0 sizes itself to the switch (Auto), and column 1 takes all the remaining
            // width (Star).
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Switch switch_check = new Switch();

            // IsToggled binds two-way by default, so flipping the switch writes the new value back
            // to IsSelected on the row item.
            switch_check.SetBinding(Switch.IsToggledProperty, "IsSelected");

            grid.Children.Add(switch_check, 0, 0);
            grid.Children.Add(horizontal, 1, 0);

            View = grid;
        }

        /// <summary>
        /// This is the only place the labels are filled. Later changes to ProductCode or
        /// ProductName stay hidden until the context changes again, and a null context leaves the
        /// old text in place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                lblCode.Text = ProductCode;
                lblName.Text = ProductName;
            }
        }
    }
}
