namespace VALVINOR.Logic
{
    /// <summary>
    /// One of an activity's execution options, as offered in a step's option list.
    /// </summary>
    public class StepOption
    {
        public StepOption(int id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public int Id { get; }

        public string Name { get; }

        public string Description { get; }

        public override string ToString() => Name;
    }
}
