/*
 * Declares an empty class with no members or behavior.
 */
namespace DilCapture
{
    class ConsolWrapper
    {
    }
}
