/*
 * View pages expose their parent view model, a name, a settable location and CANIODevice, a
 * write-only Preferences setter, and Dispose.
 */
using GUI;
using CANIOData;

using CANIO_Setup.Preferences;

namespace CANIO_Setup.GUI
{
    public interface IViewPage
    {

        CANIOViewModel Parent { get; }

        string Name { get; }

        string Location { get; set; }

        CANIODevice Device { get; set; }

        CANIO_Setup.Preferences.Preferences Preferences { set; }

        void Dispose();



    }
}
