// Stand-in for the CAO engine's CAOPROVLib interop library: only the event interface that the
// controller's ComSourceInterfaces attribute names.
namespace CAOPROVLib
{
    /// <summary>
    /// Source interface of the controller's events; the provider raises none.
    /// </summary>
    public interface _ICaoProvControllerEvents
    {
    }
}
