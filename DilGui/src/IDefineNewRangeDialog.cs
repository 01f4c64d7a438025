/*
 * Contract for a modal dialog: ShowDialog plus a settable DialogResult.
 */
namespace DilGui
{
	public interface IDefineNewRangeDialog
	{
		bool? ShowDialog();

		bool? DialogResult { get; set; }
	}
}
