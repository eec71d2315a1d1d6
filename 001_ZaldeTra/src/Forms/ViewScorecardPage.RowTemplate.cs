/*
 * Builds one scorecard row as a code-only Grid: a 160-wide title column, then eleven 50-wide
 * columns for holes 1 to 9, a subtotal and a total. Every cell reads its content and styling
 * through bindings by path, so the row's binding context must expose objects named Title, Hole1 to
 * Hole9, Subtotal and Total. CreateScorecardRow lays out the grid and calls CreateCell for text
 * cells, and both call BindCellStyle to attach the shared font and color bindings.
 */
using System;
using ZaldeTra.Controls;
using ZaldeTra.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    public partial class ViewScorecardPage : ContentPage
    {
        private static Grid CreateScorecardRow()
        {
            var grid = new Grid();
            // The light theme uses ApplicationTextColor and the dark theme uses
            // ApplicationBackgroundColor; both resource keys must be defined. Since every cell has
            // a 1-unit margin and its own bound background, this color shows only as lines between
            // cells.
            grid.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Application.Current.Resources["ApplicationTextColor"],
                (Color)Application.Current.Resources["ApplicationBackgroundColor"]);
            grid.ColumnSpacing = 0;
            grid.RowSpacing = 0;
            grid.HeightRequest = 40;
            grid.Margin = new Thickness(0);
            grid.Padding = new Thickness(0);

            // The row is 160 + 11 × 50 = 710 units wide.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 160 });
            for (int column = 1; column <= 11; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            }

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(1),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(titleLabel, 0);
            BindCellStyle(titleLabel, "Title");
            var titleText = new Span();
            titleText.SetBinding(Span.TextProperty, "Title.Text");
            var titleFormatted = new FormattedString();
            // The leading space span keeps the title text off the cell's left edge.
            titleFormatted.Spans.Add(new Span { Text = " " });
            titleFormatted.Spans.Add(titleText);
            titleLabel.FormattedText = titleFormatted;
            grid.Children.Add(titleLabel);

            // The subtext shares column 0 with the title, right-aligned with a 5-unit right
            // margin, so it sits over the title's right end.
            var subTextLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(1, 1, 5, 1)
            };
            Grid.SetColumn(subTextLabel, 0);
            subTextLabel.SetBinding(Label.TextProperty, "Title.SubText");
            BindCellStyle(subTextLabel, "Title");
            grid.Children.Add(subTextLabel);

            // Hole n goes in column n, for example Hole4 in column 4. Its text label and stroke
            // control share that column, and the stroke control is added second.
            for (int hole = 1; hole <= 9; hole++)
            {
                string source = "Hole" + hole;
                grid.Children.Add(CreateCell(source, hole, false));

                var strokes = new ScorecardStrokeControl();
                strokes.SetBinding(ScorecardStrokeControl.StrokesProperty, source + ".Strokes");
                Grid.SetColumn(strokes, hole);
                strokes.SetBinding(Label.TextColorProperty, source + ".TextColor");
                grid.Children.Add(strokes);
            }

            // Only Subtotal and Total truncate overflowing text; hole cells do not.
            grid.Children.Add(CreateCell("Subtotal", 10, true));
            grid.Children.Add(CreateCell("Total", 11, true));

            return grid;
        }

        private static Label CreateCell(string source, int column, bool truncate)
        {
            var cell = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(1)
            };
            if (truncate)
            {
                cell.LineBreakMode = LineBreakMode.TailTruncation;
            }
            Grid.SetColumn(cell, column);
            cell.SetBinding(Label.TextProperty, source + ".Text");
            BindCellStyle(cell, source);
            return cell;
        }

        /// <summary>
        /// Each binding path is the source name plus a property, for example "Hole3" gives
        /// "Hole3.FontSize".
        /// </summary>
        private static void BindCellStyle(Label cell, string source)
        {
            cell.SetBinding(Label.FontFamilyProperty, source + ".FontFamily");
            cell.SetBinding(Label.FontSizeProperty, source + ".FontSize");
            cell.SetBinding(VisualElement.BackgroundColorProperty, source + ".BackgroundColor");
            cell.SetBinding(Label.TextColorProperty, source + ".TextColor");
            cell.SetBinding(Label.FontAttributesProperty, source + ".FontAttributes");
        }
    }
}
