/*
 * Code-behind for the main window. It loads the layout defined in XAML and adds no logic of its
 * own.
 */
using CANIO_Setup.Downloader;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace CANIO_Setup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        public MainWindow()
        {
            InitializeComponent();

        }
    }
}
