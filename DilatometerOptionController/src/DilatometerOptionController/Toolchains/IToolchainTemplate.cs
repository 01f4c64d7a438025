/*
 * Declares the accept side of a visitor, letting each template call the matching IToolchainVisitor
 * overload.
 */
namespace DilatometerOptionController.Toolchains
{
    public interface IToolchainTemplate
    {
        void Accept( IToolchainVisitor visitor);
    }
}
