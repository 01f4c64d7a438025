/*
 * Declares one Visit overload per view record type, so the overload that runs is chosen by the
 * record's static type.
 */
using DilatometerOptionController.Records;

namespace DilatometerOptionController.Toolchains
{
    public interface IToolchainVisitor
    {
        void Visit(RawDilationViewRecord record);
        void Visit(ThermExpViewRecord record);
        void Visit(MagnetostrictionViewRecord record);
        void Visit(MergedViewRecord record);
    }
}
