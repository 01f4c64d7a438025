/*
 * Contract for a modal dialog that reports a nullable result.
 */
namespace DilGui
{
    public interface IBaselineTableVsTempDialog
    {
        bool? ShowDialog();

        bool? DialogResult { get; set; }
    }
}
