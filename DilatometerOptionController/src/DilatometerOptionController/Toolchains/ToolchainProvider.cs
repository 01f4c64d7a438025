/*
 * Returns a new, empty Toolchain on every call, so no two built chains share widgets.
 */
using DilatometerOptionController;
using DilatometerOptionController.Records;

namespace DilatometerOptionController.Toolchains
{
    class ToolchainProvider : IToolchainProvider
    {
        public IToolchain ProvideToolchain()
        {
            return new Toolchain();
        }
    }
}
