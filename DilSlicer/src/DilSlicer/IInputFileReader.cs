/*
 * Declares an input reader with a load step, a check for remaining data and a fetch of the next
 * line.
 */
namespace DilSlicer
{
	public interface IInputFileReader
	{
        void ReadFile();
        bool HasData();
        string GetNextDataLine();
	}
}
