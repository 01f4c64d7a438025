/*
 * Lists the module feedback settings: none, standard resolution or high resolution.
 */
namespace DilSlicer
{
	internal enum ModuleFeedbackMode
	{
		NoFeedback,
		StandardResolution,
		HighResolution
	}
}
