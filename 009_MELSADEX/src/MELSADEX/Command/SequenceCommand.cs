namespace MELSADEX.Command
{
    /// <summary>
    /// Runs its sub-commands in argument order and yields no value.
    /// </summary>
    internal class SequenceCommand : CommandBase
    {
        /// <summary>
        /// Construct the Sequence command.
        /// </summary>
        public SequenceCommand() : base(RetType.voidType)
        {
        }
        /// <summary>
        /// Evaluate the command.  Recursively evaluates all of its sub-commands.
        /// </summary>
        public override void Evaluate()
        {
            foreach (var command in args)
            {
                // An exception from one sub-command stops the ones after it.
                command.Evaluate();
            }
        }
    }
}
