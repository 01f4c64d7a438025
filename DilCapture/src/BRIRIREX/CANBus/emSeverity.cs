/*
 * Six message severity levels, from informational through fatal, plus instructional and debug
 * kinds.
 */
using System.Dynamic;

namespace BRIRIREX.CANBus {
    internal enum emSeverity {
        INFO_MESSAGE,
        WARNING_MESSAGE,
        ERROR_MESSAGE,
        FATAL_ERROR_MESSAGE,
        INSTRUCTIONAL_MESSAGE,
        DEBUG_MESSAGE,
    }
}
