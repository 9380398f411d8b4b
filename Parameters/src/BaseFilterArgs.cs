using System;

namespace Parameters
{
    /// <summary>
    /// Arguments describing how a filter condition is applied.
    /// </summary>
    [Serializable]
    public class BaseFilterArgs
    {
        /// <summary>
        /// Condition text to match
        /// </summary>
        public string Condition;
        /// <summary>
        /// Flag to match with case sensitivity
        /// </summary>
        public bool MatchCase;
        /// <summary>
        /// Flag to interpret the condition as a regular expression
        /// </summary>
        public bool UseRegExp;
        /// <summary>
        /// Filter mode
        /// </summary>
        public BaseFilterMode Mode;

        public BaseFilterArgs()
        {
            MatchCase = false;
            UseRegExp = false;
            Mode = BaseFilterMode.Deactivated;
        }
    }
}
