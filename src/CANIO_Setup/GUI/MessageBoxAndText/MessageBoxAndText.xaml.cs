/*
 * A window that shows a message, a second block of text and a title chosen by the caller. The
 * parameterless constructor leaves the text boxes as the XAML defines them.
 */
using System.Windows;
using System.Windows.Controls;

namespace CANIO_Setup.GUI.MessageBoxAndText
{
    /// <summary>
    /// Interaction logic for MessageBoxAndText.xaml
    /// </summary>
    public partial class MessageBoxAndText : Window
    {
        public MessageBoxAndText()
        {
            InitializeComponent();
        }

        public MessageBoxAndText(string Message, string text, string title)
        {
            InitializeComponent();
            textbox_msg.Text = Message;
            textbox_txt.Text = text;
            this.Title = title;
        }
    }
}
