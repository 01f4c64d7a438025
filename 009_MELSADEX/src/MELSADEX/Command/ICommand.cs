using System.Linq;

namespace MELSADEX.Command
{
    /// <summary>
    /// Value type returned from commands
    /// </summary>
    public enum RetType
    {
       /// <summary>
       /// A floating-point or other numeric value.
       /// </summary>
       floatType,
       
       /// <summary>
       /// A string value.
       /// </summary>
       stringType,
       
       /// <summary>
       /// Indicates no return value from the command.
       /// </summary>
       voidType
    }
    /// <summary>
    /// Interface definition for transfrom commands.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// The type of value returned from the command, which allows invalid command sequences to be caught during compilation.
        /// </summary>
        /// <value>The type of the return.</value>
        RetType ReturnType {get;}

        /// <summary>
        /// Add the specified child command to this command.
        /// </summary>
        /// <param name="cmd">Command.</param>
        void Add(ICommand cmd);
		
		/// <summary>
		/// Init this instance.
		/// </summary>
		void Init();
		
		/// <summary>
		/// Evaluates this command.
		/// </summary>
		void Evaluate();
		
		/// <summary>
		/// Evaluates this command and returns the value as a float. This is allowed only for nodes
		/// that return RetType.floatType. 
		/// </summary>
		/// <returns>The to float.</returns>
		double EvaluateToFloat();
		
		/// <summary>
		/// Evaluates this command and returns he value as a string. This is allowed only for nodes
		/// that return RetType.stringType.
		/// </summary>
		/// <returns>The to string.</returns>
		string EvaluateToString();
		
        /// <summary>
        /// Free this instance, releasing handles to our nodes and their children to free up resources.
        /// </summary>
        void Free();
    }
}
