/*
 * Hosts the editor window and hands window closing and recent file menu clicks to its
 * CANIOViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace GUI
{
    /// <summary>
    /// Interaction logic for CANIOView.xaml
    /// </summary>
    public partial class CANIOView : Window
    {
        public CANIOView()
        {
            InitializeComponent();
            Closed += (sender, e) => ((CANIOViewModel)DataContext).Dispose();
        }

        private void RecentFile_Click(object sender, RoutedEventArgs e)
        {
            // Clicks on child items bubble up to this handler, and the child's header is passed on
            // as the file path.
            if (e.OriginalSource != sender)
                ((CANIOViewModel)DataContext).OpenRecentCMD.Execute(((MenuItem)e.OriginalSource).Header);
        }
    }
}
