namespace LorroRix.Model
{
    /// <summary>
    /// Texts and state of one step of the tutorial (uStep.display).
    /// </summary>
    public class ModelStepInfo
    {
        public string stepIndex { get; set; }

        public string stepTitle { get; set; }

        public string stepBtn { get; set; }

        public string stepNote1 { get; set; }

        public string stepNote2 { get; set; }

        /// <summary>
        /// false while the step is not done yet.
        /// </summary>
        public bool isSetting { get; set; }

        /// <summary>
        /// The last step hides its connector line.
        /// </summary>
        public bool isEndStep { get; set; }
    }
}
