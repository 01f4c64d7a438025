using MELSADEX.Command;

namespace MELSADEX.Command
{
    /// <summary>
    /// Chooses between two values by comparing two others. The arguments are, in order: the
    /// comparator name, the left operand, the right operand, the value when true and the value when
    /// false.
    /// </summary>
    class IfCommand : CommandBase
    {
        enum CompType
        {
            IF_EQ,
            IF_NEQ,
            IF_LT,
            IF_GT,
            IF_LTE,
            IF_GTE,
            UNKNOWN_COMP_TYPE,
        }

        /// <summary>
        /// Construct the if command.
        /// </summary>
        public IfCommand() : base(RetType.voidType)
        {
        }
        
        /// <summary>
        /// Evaluate the floating point value of the command.
        /// </summary>
        public override double EvaluateToFloat()
        {
            // The return type comes from the two branch arguments in Init, so asking a
            // string-valued if for a float throws rather than converting.
            if (ReturnType != RetType.floatType)
            {
                throw new TypeMismatchException("If Command return argument types do not match.");
            }
            // Only the selected branch is evaluated, so the other branch's side effects never run.
            return Compare()
                ? args[3].EvaluateToFloat()
                : args[4].EvaluateToFloat();

        }
        /// <summary>
        /// Evaluate the string value of the command.
        /// </summary>
        public override string EvaluateToString()
        {
            if (ReturnType != RetType.stringType)
            {
                throw new TypeMismatchException("If Command return argument types do not match.");
            }
            return Compare()
                ? args[3].EvaluateToString()
                : args[4].EvaluateToString();
        }
        /// <summary>
        /// Initialize the command.  Make sure that the arguments are valid.
        /// </summary>
        public override void Init()
        {
            //Make sure we have the correct number of arguments.
            if (args.Count != 5)
            {
                throw new WrongNumberOfArgumentsException("If command requires five arguments.");
            }
            //Make sure the comparison argument types match.
            if (args[1].ReturnType != args[2].ReturnType)
            {
                throw new TypeMismatchException("If Command comparison argument types do not match.");
            }
            if (args[1].ReturnType == RetType.voidType || args[2].ReturnType == RetType.voidType)
            {
                throw new InvalidArgumentTypeException("If command comparison argument may not be void type.");
            }
            // Remembered so each comparison knows whether to evaluate its operands as floats or as
            // strings.
            comparisonType = args[1].ReturnType;
            //Make sure the return argument types match.
            if (args[3].ReturnType != args[4].ReturnType)
            {
                throw new TypeMismatchException("If command return argument types do not match.");
            }
            // Replaces the void type given to the base constructor, so the command takes the type
            // of its branches.
            returnType = args[3].ReturnType;
            // The comparator is evaluated once, at init, so it must not depend on row values.
            // Matching is case-sensitive.
            switch (args[0].EvaluateToString())
            {
                case "eq":
                    comp = CompType.IF_EQ;
                    break;
                case "gt":
                    comp = CompType.IF_GT;
                    break;
                case "gte":
                    comp = CompType.IF_GTE;
                    break;
                case "lt":
                    comp = CompType.IF_LT;
                    break;
                case "lte":
                    comp = CompType.IF_LTE;
                    break;
                case "neq":
                    comp = CompType.IF_NEQ;
                    break;
                default:
                    throw new InvalidComparitorException("If statement comparitor must be one of (\"eq\", \"gt\", \"gte\", \"lte\" or \"neq\").");
            }
        }
        /// <summary>
        /// Execute the comparison.
        /// </summary>
        /// <returns>True if comparison is true, otherwise false.</returns>
        bool Compare()
        {
            // If Init never set comp, no case matches and the result is false.
            bool c = false;
            switch (comp)
            {
                case CompType.IF_EQ:
                    c = CompEq();
                    break;
                case CompType.IF_NEQ:
                    c = CompNeq();
                    break;
                case CompType.IF_GT:
                    c = CompGT();
                    break;
                case CompType.IF_GTE:
                    c = CompGTE();
                    break;
                case CompType.IF_LT:
                    c = CompLT();
                    break;
                case CompType.IF_LTE:
                    c = CompLTE();
                    break;
            }
            return c;
        }
        /// <summary>
        /// Do comparison equals.
        /// </summary>
        /// <returns>True if values are equal.</returns>
        bool CompEq()
        {
            bool c = false;
            if (comparisonType == RetType.floatType)
            {
                // Exact floating point equality, so values that differ only by rounding compare
                // unequal. For example, 0.1 + 0.2 == 0.3 is false.
                c = args[1].EvaluateToFloat() == args[2].EvaluateToFloat();            
            }
            else
            {
                // String equality is ordinal and case-sensitive.
                c = args[1].EvaluateToString() == args[2].EvaluateToString();            
            }
            return c;
        }
        /// <summary>
        /// Do comparison not equals.
        /// </summary>
        /// <returns>True if values are not equal.</returns>
        bool CompNeq()
        {
            bool c = false;
            if (comparisonType == RetType.floatType)
            {
                c = args[1].EvaluateToFloat() != args[2].EvaluateToFloat();            
            }
            else
            {
                c = args[1].EvaluateToString() != args[2].EvaluateToString();            
            }
            return c;
        }
        /// <summary>
        /// Do comparison greater than.
        /// </summary>
        /// <returns>True if the first value is greater than the second.</returns>
        bool CompGT()
        {
            bool c = false;
            if (comparisonType == RetType.floatType)
            {
                // Ordering is only done for floats, so string operands always give false here and
                // in the other ordering comparisons. Any ordering comparison that involves NaN is
                // also false.
                c = args[1].EvaluateToFloat() >  args[2].EvaluateToFloat();            
            }
            return c;
        }
        /// <summary>
        /// Do comparison greater than or equals.
        /// </summary>
        /// <returns>True if the first value is greater than or equal to the second.</returns>
        bool CompGTE()
        {
            bool c = false;
            if (comparisonType == RetType.floatType)
            {
                c = args[1].EvaluateToFloat() >= args[2].EvaluateToFloat();            
            }
            return c;
        }
        /// <summary>
        /// Do comparison less than.
        /// </summary>
        /// <returns>True if the first value is less than the second.</returns>
        bool CompLT()
        {
            bool c = false;
            if (comparisonType == RetType.floatType)
            {
                c = args[1].EvaluateToFloat() <  args[2].EvaluateToFloat();            
            }
            return c;
        }
        /// <summary>
        /// Do comparison less than or equals.
        /// </summary>
        /// <returns>True if the first value is less than or equal to the second.</returns>
        bool CompLTE()
        {
            bool c = false;
            if (comparisonType == RetType.floatType)
            {
                c = args[1].EvaluateToFloat() <= args[2].EvaluateToFloat();            
            }
            return c;
        }
        /// <summary>
        /// Stays UNKNOWN_COMP_TYPE until Init recognises the comparator.
        /// </summary>
        CompType    comp = CompType.UNKNOWN_COMP_TYPE;
        protected RetType comparisonType = RetType.voidType;
    }
}
