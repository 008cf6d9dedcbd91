/*
 * Code-behind for the frequency output mode view; its constructor just loads its XAML layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace CANIO_Setup.GUI.Setup_View.Output_Mode_View
{
    /// <summary>
    /// Interaction logic for OutputModeFrequencyView.xaml
    /// </summary>
    public partial class OutputModeFrequencyView : UserControl
    {
        public OutputModeFrequencyView()
        {
            InitializeComponent();
        }
    }
}
