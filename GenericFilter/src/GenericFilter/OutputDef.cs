namespace GenericFilter
{
    /// <summary>
    /// One output column: the filter that makes it, the input column it reads (at
    /// dataFileColumnIndex in the input row) and the name it is written under.
    /// </summary>
    internal class OutputDef
    {
        public BaseFilter Filter;
        public string inColumn;
        public string outColumn;
        public int dataFileColumnIndex;
    }
}
