/*
 * Declares an internal class with only an empty constructor.
 */
namespace DilatometerOptionController
{
    internal class JsonRecFinder
    {
        public JsonRecFinder()
        {
            
        }
    }
}
