/*
 * Numbers six message severity levels 0 to 5; instructional and debug come after fatal.
 */
namespace BRIRIREX.CANBus
{
    enum emSeverity
    {
        INFO_MESSAGE            = 0,
        WARNING_MESSAGE         = 1,
        ERROR_MESSAGE           = 2,
        FATAL_ERROR_MESSAGE     = 3,
        INSTRUCTIONAL_MESSAGE   = 4,
        DEBUG_MESSAGE           = 5
    }
}
