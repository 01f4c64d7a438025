/*
 * Base of every command node: it stores the children in the order they are added, keeps the return
 * type given by the subclass, and its three evaluate methods throw MethodNotImplementedException
 * unless a subclass overrides them. Init does nothing here; subclasses override it to check their
 * children once all are added.
 */
using System.Collections.Generic;

namespace MELSADEX.Command
{
    public class CommandBase:ICommand
    {
        protected List<ICommand> args;
        protected RetType returnType = RetType.voidType;

        protected CommandBase(RetType retType)
        {            
            returnType = retType;
            args = new List<ICommand>();
        }
        
        public RetType ReturnType { get { return returnType; } }
        public void Add(ICommand cmd)
        {
            args.Add(cmd);
        }

        public virtual void Init()
        {
        }
        public virtual void Evaluate()
        {
            throw new MethodNotImplementedException("Evalute not Implemented");
        }
        public virtual double EvaluateToFloat()
        {
            throw new MethodNotImplementedException("EvaluteToFloat not Implemented");
        }
        public virtual string EvaluateToString()
        {
            throw new MethodNotImplementedException("EvaluteToString not Implemented");
        }
        
        /// <summary>
        /// This only recurses into the children; it releases nothing itself.
        /// </summary>
        public void Free()
        {
            foreach (ICommand cmd in args)
            {
                cmd.Free();
            }
        }

        public List<ICommand> GetChildList()
        {
            return args;
        }

    }
}
