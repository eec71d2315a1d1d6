using Xamarin.Forms;

namespace ZaldeTra.Forms
{
    /// <summary>
    /// Row of the career statistics list (UserStatistic): the name on the left and the value in the
    /// 120-wide right column, under the title/career header.
    /// </summary>
    public class CareerStatisticsTemplate
    {
        public Page root;

        public object LoadDataTemplate()
        {
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = 120 } } };
            var name = new Label { HorizontalTextAlignment = TextAlignment.Start };
            name.SetBinding(Label.TextProperty, "Name");
            var value = new Label { HorizontalTextAlignment = TextAlignment.End };
            value.SetBinding(Label.TextProperty, "Value");
            grid.Children.Add(name, 0, 0);
            grid.Children.Add(value, 1, 0);
            return grid;
        }
    }
}
