/*
 * Pairs a number of seconds with the text used to display it, both settable after construction.
 */
namespace DilGui.Model
{
    public class TimeInfoDisplay
    {
        public double Seconds { get; set; }
        public string DisplayString { get; set; }
        public TimeInfoDisplay(double seconds, string dispString)
        {
            Seconds = seconds;
            DisplayString = dispString;
        }
    }
}
