/*
 * Void node that calls Evaluate on each child in the order they were added. The shown float and
 * string nodes throw there, since they do not override Evaluate.
 */
using MELSADEX.Command;

namespace MELSADEX.Command
{
    class SequenceCommand:CommandBase
    {
        public SequenceCommand()
            : base(RetType.voidType)
        {            
        }
        
        public override void Evaluate()
        {
            foreach (ICommand cmd in args)
            {
                cmd.Evaluate();
            }
        }

    }
}
