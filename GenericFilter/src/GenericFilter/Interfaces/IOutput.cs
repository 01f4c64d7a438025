/*
 * Declares one output entry: Out, In, Filter, an optional TimeRange and Separator.
 */
namespace GenericFilter.Interfaces
{
    public interface IOutput
    {
        string Out { get; set; }

        string In { get; set; }

        string Filter { get; set; }

        double? TimeRange { get; set; }

        string Separator { get; set; }
    }
}
