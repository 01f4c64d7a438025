/*
 * Declares the service that runs and aborts views by path, optionally streaming, and reports the
 * current cell and probe calibration paths along with its project manager.
 */
using DilatometerOptionController.IO.Project;

namespace DilatometerOptionController.Toolchains
{
    interface IViewManager
    {
        void RunView( string viewPath, bool stream );
        string GetCurrentCellCalPath();
        string GetCurrentProbeCalPath();
        IProjectManager ProjectManager { get ; }
        void AbortView( string viewPath );
    }
}
