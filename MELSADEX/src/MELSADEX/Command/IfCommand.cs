/*
 * Conditional node with five children: a comparitor string, two operands, a result for true and a
 * result for false. Init must run first: it checks counts and types, takes the comparison type
 * from the operands and its own return type from the results, and maps the comparitor text to an
 * enum. Each evaluation compares both operands afresh and evaluates only the chosen result.
 * Ordering comparisons work only for floats; between strings they always return false.
 */
namespace MELSADEX.Command
{
    class IfCommand : CommandBase
    {
        private enum CompType { IF_EQ, IF_NEQ, IF_LT, IF_GT, IF_LTE, IF_GTE, UNKNOWN_COMP_TYPE};
        /// <summary>
        /// This stays UNKNOWN_COMP_TYPE until Init runs. Compare returns false for it, which
        /// selects the false result.
        /// </summary>
        private CompType comp = CompType.UNKNOWN_COMP_TYPE;
        protected RetType comparisonType = RetType.voidType;

        /// <summary>
        /// The return type is voidType only until Init replaces it with the type of the result
        /// children.
        /// </summary>
        public IfCommand()
            : base(RetType.voidType)
        {
        }

        public override double EvaluateToFloat()
        {
            // This guards against a caller asking for a float when the results are strings; the
            // same check in EvaluateToString covers the reverse case.
            if (ReturnType != RetType.floatType)
            {
                throw new TypeMismatchException("If Command return argument types do not match.");
            }
            if (Compare())
            {
                return args[3].EvaluateToFloat();
            }
            else
            {
                return args[4].EvaluateToFloat();
            }
        }

        public override string EvaluateToString()
        {
            if (ReturnType != RetType.stringType)
            {
                throw new TypeMismatchException("If Command return argument types do not match.");
            }

            if (Compare())
            {
                return args[3].EvaluateToString();
            }
            else
            {
                return args[4].EvaluateToString();
            }
        }

        

        public override void Init()
        {
            // The count is checked first so the index accesses below cannot go out of range.
            if (args.Count != 5)
            {
                throw new WrongNumberOfArgumentsException("If command requires five arguments.");
            }
            //check type of comparison args
            if (args[1].ReturnType != args[2].ReturnType)
            {
                throw new TypeMismatchException("If Command comparison argument types do not match.");
            }
            // Void operands are rejected because the void nodes in this tree throw from both
            // EvaluateToFloat and EvaluateToString.
            if (args[1].ReturnType == RetType.voidType || args[2].ReturnType == RetType.voidType)
            {
                throw new InvalidArgumentTypeException("If command comparison argument may not be void type.");
            }
            comparisonType = args[1].ReturnType;

            //check the return values
            if (args[3].ReturnType != args[4].ReturnType)
            {
                throw new TypeMismatchException("If command return argument types do not match.");
            }
            // If both results are void, the node is void, and both evaluate methods then throw
            // TypeMismatchException.
            returnType = args[3].ReturnType;

            //evaluate the comparitor string
            string compStr = args[0].EvaluateToString();
            switch (compStr)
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
        /// Both operands are evaluated on every call, so register reads inside them see the current
        /// values.
        /// </summary>
        private bool Compare()
        {
            bool retVal = false;

            switch (comp)
            {
                case CompType.IF_EQ:
                    retVal = CompEq();
                    break;
                case CompType.IF_NEQ:
                    retVal = CompNeq();
                    break;
                case CompType.IF_GT:
                    retVal = CompGT();
                    break;
                case CompType.IF_GTE:
                    retVal = CompGTE();
                    break;
                case CompType.IF_LT:
                    retVal = CompLT();
                    break;
                case CompType.IF_LTE:
                    retVal = CompLTE();
                    break;
            }
            return retVal;
        }

        private bool CompEq()
        {
            bool retVal = false;
            if (comparisonType == RetType.floatType)
            {
                // This is exact double equality, so 0.1+0.2 does not equal 0.3. A NaN operand,
                // such as a failed register parse, makes eq false and neq true.
                retVal = (args[1].EvaluateToFloat() == args[2].EvaluateToFloat());
    
            }
            else
            {
                // String == is ordinal and case-sensitive.
                retVal = ( args[1].EvaluateToString() == args[2].EvaluateToString() );
            }
            return retVal;
        }
        private bool CompNeq()
        {
            bool retVal = false;
            if (comparisonType == RetType.floatType)
            {
                retVal = (args[1].EvaluateToFloat() != args[2].EvaluateToFloat());

            }
            else
            {
                retVal = (args[1].EvaluateToString() != args[2].EvaluateToString());
            }
            return retVal;
        }
        /// <summary>
        /// String operands skip the if, so gt, gte, lt and lte are always false for them.
        /// </summary>
        private bool CompGT()
        {
            bool retVal = false;
            if (comparisonType == RetType.floatType)
            {
                // Any comparison with NaN is false, so a failed register parse picks the false
                // result.
                retVal = (args[1].EvaluateToFloat() > args[2].EvaluateToFloat());
            }            
            return retVal;
        }

        private bool CompGTE()
        {
            bool retVal = false;
            if (comparisonType == RetType.floatType)
            {
                retVal = (args[1].EvaluateToFloat() >= args[2].EvaluateToFloat());
            }
            return retVal;
        }

        private bool CompLT()
        {
            bool retVal = false;
            if (comparisonType == RetType.floatType)
            {
                retVal = (args[1].EvaluateToFloat() < args[2].EvaluateToFloat());
            }
            return retVal;
        }

        private bool CompLTE()
        {
            bool retVal = false;
            if (comparisonType == RetType.floatType)
            {
                retVal = (args[1].EvaluateToFloat() <= args[2].EvaluateToFloat());
            }
            return retVal;
        }

    }
}
