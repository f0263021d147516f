namespace TileCutter.Processors
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.ComponentModel;

    /// <summary>
    /// A processor reports failure as a message string rather than an exception. Null always means
    /// success, from both Validate and StartProcessing.
    /// </summary>
    interface IProcessor
    {
        /// <summary>
        /// Is being fired whenever this processors progress changes.
        /// </summary>
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Validates the given instructionset.
        /// </summary>
        /// <param name="instructions"></param>
        /// <returns>Null when valid, the error message when invalid.</returns>
        string Validate(InstructionSet instructions);

        /// <summary>
        /// Starts processing from the given instructionset.
        /// </summary>
        /// <param name="instructions"></param>
        /// <returns>Returns null when no error occurred otherwise the error message.</returns>
        Task<string> StartProcessing(InstructionSet instructions);
    }
}
