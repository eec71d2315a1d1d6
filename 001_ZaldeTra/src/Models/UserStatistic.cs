/*
 * Name and value rows for statistics lists; the values are strings already formatted for display.
 */
namespace ZaldeTra.Models
{
    public class UserStatistic
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class UserRoundStatistic
    {
        public string Name { get; set; }
        public string RoundValue { get; set; }
        public string CareerValue { get; set; }
    }
}
