using System;
using System.Collections.Generic;

namespace MELSADEX.Command
{
    /// <summary>
    /// Defines a command in the command tree.
    /// The command tree consists of commands that have zero or more child commands that include parameters
    /// and sub commands, constructed as a tree with the root command being performed first. 
    /// </summary>
    /// <remarks>This base class is a basic Command that is returned as a result of a method that is not implemented</remarks>
    public class CommandBase : ICommand
    {
        #region Methods to Expose To Parser

        /// <summary>
        /// The type of the command.
        /// </summary>
        public RetType ReturnType { get { return returnType; } }
        /// <summary>
        /// Adds a command to the list of Children.
        /// </summary>
        public void Add(ICommand cmd) { args.Add(cmd); }
        /// <summary>
        /// Initializes the command. No arguments are specified here.
        /// All initial processing and validation should be done here.
        /// </summary> 
        public virtual void Init() { }
        /// <summary>
        /// This method is used by commands that return void.
        /// </summary>
        /// <exception cref="MethodNotImplementedException">Thrown by base class if this method is not implemented.</exception>
        public virtual void Evaluate()
        {
            // Subclasses override only the Evaluate variant that matches their ReturnType. Calling
            // any other variant ends here.
            throw new MethodNotImplementedException("Evalute not Implemented");
        }
        /// <summary>
        /// This method is used by commands that return float.
        /// </summary>
        /// <exception cref="MethodNotImplementedException">Thrown by base class if this method is not implemented.</exception>
        public virtual double EvaluateToFloat()
        {
            throw new MethodNotImplementedException("EvaluteToFloat not Implemented");
        }
        /// <summary>
        /// This method is used by commands that return string.
        /// </summary>
        /// <exception cref="MethodNotImplementedException">Thrown by base class if this method is not implemented.</exception>
        public virtual string EvaluateToString()
        {
            throw new MethodNotImplementedException("EvaluteToString not Implemented");
        }
        /// <summary>
        /// Frees the child commands in the command tree.
        /// </summary>
        public void Free()
        {
            // Recurses depth-first through the children. The base holds nothing else to release.
            foreach (ICommand cmd in args)
            {
                cmd.Free();
            }
        }
        #endregion

        /// <summary>
        /// This method is used during the construction of the command tree.
        /// Child commands are created by the command factory as the parser walks the parse tree. In constructing the command tree,
        /// when a child is added to a parent command, the child may have children of its own.
        /// Either way, when a child command is added to a parent command, the child command may be stable or unstable.
        /// When a command is stable, no children of that command will be added, therefore it is safe to access that child's parameters during the
        /// construction of the command tree. An unstable child command must have the construction of its position in the command tree completed,
        /// i.e. have all children added and all migration performed, before its parameters are accessed. 
        /// For simplicity of implementation, this application will not make use of the concept of stability, leaving optimization - if necessary - to the parser. 
        /// </summary>
        public List<ICommand> GetChildList()
        {
            // Returns the live list, not a copy. Changes made by the caller change the tree.
            return args;
        }
        /// <summary>
        /// Child Command List
        /// </summary>
        protected List<ICommand> args;
        /// <summary>
        /// Type of the Command.
        /// </summary>
        protected RetType returnType = RetType.voidType;
        /// <summary>
        /// Constructor for the command base
        /// </summary>
        /// <param name="retType">The return type of the command.</param>
        protected CommandBase(RetType retType)
        {
            returnType = retType;
            // Starts empty. All children are added through Add before Init runs, and the Init
            // checks depend on that.
            args = new List<ICommand>();
        }
    }
}
