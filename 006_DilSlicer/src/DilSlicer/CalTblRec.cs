namespace DilSlicer
{    
    /// <summary>
    /// Value type holding boxed X and Y. Copies share the referenced objects, and
    /// default(CalTblRec) has both fields null.
    /// </summary>
    public struct CalTblRec
    {
        public object X;
        public object Y;

        public CalTblRec(object inX, object inY)
        {
            X = inX;
            Y = inY;
        }
    }
}
