/*
 * Names the two quantities interpolation can run over, temperature and field.
 */
namespace DilatometerOptionController
{
    enum InterpolationType
    {
        temperature,
        field
    }
}
