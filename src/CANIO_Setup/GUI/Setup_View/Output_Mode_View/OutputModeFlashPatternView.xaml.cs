/*
 * Code-behind for the flash pattern output mode view; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace CANIO_Setup.GUI.Setup_View.Output_Mode_View
{
    /// <summary>
    /// Interaction logic for OutputModeFlashPatternView.xaml
    /// </summary>
    public partial class OutputModeFlashPatternView : UserControl
    {
        public OutputModeFlashPatternView()
        {
            InitializeComponent();
        }
    }
}
