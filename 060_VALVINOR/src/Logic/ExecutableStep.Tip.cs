namespace VALVINOR.Logic
{
    public partial class ExecutableStep
    {
        /// <summary> The title the step properties panel suggests for the step: its representation. </summary>
        public string TipTitle => Representation;

        /// <summary> The activity's description, shown under the suggested title. </summary>
        public string TipText => Activity?.Description ?? string.Empty;
    }
}
