/*
 * Outputs tab view model holding a fixed header and a settable link to its parent SetupViewModel,
 * with no other behaviour.
 */
using CANLib;

namespace CANIO_Setup.GUI
{
    class SetupTabOutputViewModel : ISetupTabViewModel
    {
        public string Header { get { return "Outputs"; } }

        public SetupViewModel Parent { get; set; }

        public SetupTabOutputViewModel()
        {

        }

        public SetupTabOutputViewModel(SetupViewModel Parent)
        {
            this.Parent = Parent;
        }
    }
}
