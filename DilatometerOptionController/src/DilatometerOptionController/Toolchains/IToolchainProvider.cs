/*
 * Declares a single-method source of IToolchain instances.
 */
namespace DilatometerOptionController.Toolchains
{
    interface IToolchainProvider
    {
        IToolchain ProvideToolchain();
    }
}
