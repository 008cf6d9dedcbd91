/*
 * Output mode views expose only a read-only Name to callers.
 */
using CANIO_Setup.CANIOData;
using CANIOData;

namespace CANIO_Setup.GUI.Setup_View
{
    public interface IOutputModeView
    {
        string Name { get; }
    }
}
