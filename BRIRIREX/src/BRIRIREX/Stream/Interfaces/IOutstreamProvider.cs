/*
 * Hands out IOutStream instances and exposes a settable OverwriteText flag.
 */
namespace BRIRIREX.Stream.Interfaces
{
    public interface IOutstreamProvider
    {
        bool                    OverwriteText           { get; set; }
        IOutStream              ProvideStream           ();
    }
}
