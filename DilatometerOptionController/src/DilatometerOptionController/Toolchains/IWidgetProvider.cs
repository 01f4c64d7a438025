/*
 * Declares a single-method source of IWidgetComm instances.
 */
namespace DilatometerOptionController.Toolchains
{
    interface IWidgetProvider
    {
        IWidgetComm ProvideWidget();
    }
}
