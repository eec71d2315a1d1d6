/*
 * Turns the small integer codes of a scored hole into a button title or an image, and a nullable
 * net score into text. Each code converter is a ScoreCodeConverter subclass that passes its lowest
 * code and one factory per code, in code order. Convert subtracts the lowest code to pick a
 * factory and calls it, so each conversion builds its result afresh. NumberPickerNullableConverter
 * carries an int between the picker and a nullable model value in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using ZaldeTra.Resources;

namespace ZaldeTra.Components
{
    /// <summary>
    /// Maps the coded hole values that EditScoreHolePage cycles (match result -1..1, fairway 0..3,
    /// green 0..1, sand save 0..2) to a button title or an image; codes outside the list give null.
    /// </summary>
    public class ScoreCodeConverter : IValueConverter
    {
        /// <summary>
        /// Code that maps to results[0]; a subclass's codes run consecutively upward from here.
        /// </summary>
        private readonly int firstCode;
        /// <summary>
        /// Factories rather than values, so text and images are fetched when a conversion runs; the
        /// array length fixes the highest code accepted.
        /// </summary>
        private readonly Func<object>[] results;

        protected ScoreCodeConverter(int firstCode, params Func<object>[] results)
        {
            this.firstCode = firstCode;
            this.results = results;
        }

        protected static ImageSource Icon(string glyph, Color color)
        {
            return new FontImageSource { Glyph = glyph, FontFamily = "FA", Size = 44, Color = color };
        }

        protected static ImageSource Picture(string name)
        {
            // Loads an embedded PNG by name from this assembly, e.g. "drive_hit" becomes
            // ZaldeTra.Resources.Images.drive_hit.png.
            return ImageSource.FromResource("ZaldeTra.Resources.Images." + name + ".png", typeof(ScoreCodeConverter).Assembly);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-int value becomes int.MinValue, which falls outside the index range
            // for the first codes used here, so Convert returns null. Example:
            // MatchButtonTitleConverter starts at -1, so a value of 1 gives index 2, the third
            // factory.
            int index = ((value as int?) ?? int.MinValue) - firstCode;
            return index >= 0 && index < results.Length ? results[index]() : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class MatchButtonTitleConverter : ScoreCodeConverter
    {
        /// <summary>
        /// Codes -1, 0 and 1 give lost, tie and won.
        /// </summary>
        public MatchButtonTitleConverter() : base(-1, () => Language.lost, () => Language.tie, () => Language.won) { }
    }

    public class ScoreMatchResultImageConverter : ScoreCodeConverter
    {
        public ScoreMatchResultImageConverter() : base(-1, () => Icon("\uf057", Color.Red), () => Icon("\uf058", Color.LightGray), () => Icon("\uf058", Color.Green)) { }
    }

    public class FairwayButtonTitleConverter : ScoreCodeConverter
    {
        public FairwayButtonTitleConverter() : base(0, () => Language.miss, () => Language.hit, () => Language.left, () => Language.right) { }
    }

    public class ScoreFairwayImageConverter : ScoreCodeConverter
    {
        public ScoreFairwayImageConverter() : base(0, () => Icon("\uf057", Color.Red), () => Picture("drive_hit"), () => Picture("drive_left"), () => Picture("drive_right")) { }
    }

    public class ScoreTrueFalseButtonTitleConverter : ScoreCodeConverter
    {
        public ScoreTrueFalseButtonTitleConverter() : base(0, () => Language.miss, () => Language.hit) { }
    }

    public class ScoreTrueFalseImageConverter : ScoreCodeConverter
    {
        public ScoreTrueFalseImageConverter() : base(0, () => Icon("\uf057", Color.Red), () => Icon("\uf058", Color.Green)) { }
    }

    public class ScoreSandSaveButtonTitleConverter : ScoreCodeConverter
    {
        public ScoreSandSaveButtonTitleConverter() : base(0, () => Language.none, () => Language.miss, () => Language.hit) { }
    }

    public class ScoreSandSaveImageConverter : ScoreCodeConverter
    {
        public ScoreSandSaveImageConverter() : base(0, () => Icon("\uf058", Color.LightGray), () => Icon("\uf057", Color.Red), () => Icon("\uf058", Color.Green)) { }
    }

    /// <summary>
    /// A net score as text, or "-" while there is no score.
    /// </summary>
    public class ScoreNetTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null value, including 0, is printed with ToString; only null gives the dash.
            return value?.ToString() ?? "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Lets a NumberPickerControl (int Value) edit a nullable model value: null shows as 0.
    /// </summary>
    public class NumberPickerNullableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-int gives 0, so the picker shows 0 while the model has no value.
            return (value as int?) ?? 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed int from the picker comes back unchanged, so 0 returns as 0 and not as null;
            // a non-int gives null.
            return value as int?;
        }
    }
}
