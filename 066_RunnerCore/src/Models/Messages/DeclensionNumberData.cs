namespace Runner.Core.Models.Messages
{
    /// <summary>
    /// A text in its number forms: for 1, for 2-4, for 5 and more, and the last-second form.
    /// </summary>
    public class DeclensionNumberData
    {
        public DeclensionNumberData(string one, string two, string five, string last)
        {
            One = one;
            Two = two;
            Five = five;
            Last = last;
        }

        public string One { get; }
        public string Two { get; }
        public string Five { get; }
        public string Last { get; }

        public string GetString(int number)
        {
            var n = Math.Abs(number) % 100;
            if (n is >= 11 and <= 19) return Five;
            return (n % 10) switch { 1 => One, 2 or 3 or 4 => Two, _ => Five };
        }
    }
}
