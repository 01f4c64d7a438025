namespace DilSlicer
{    
    /// <summary>
    /// Value type holding X and Y; default(CalTblRec) has both at zero.
    /// </summary>
    public struct CalTblRec
    {
        public double X;
        public double Y;

        public CalTblRec(double inX, double inY)
        {
            X = inX;
            Y = inY;
        }
    }
}
