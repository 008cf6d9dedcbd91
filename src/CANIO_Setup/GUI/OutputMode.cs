/*
 * Pairs an integer ID with display text; ToString returns Text, so a list or combo box shows that
 * text.
 */
using CANIOData;

namespace CANIO_Setup.GUI
{
    struct OutputMode
    {
        public int ID { get; set; }
        public string Text { get; set; }
        public OutputMode(int ID, string Text)
        {
            this.ID = ID;
            this.Text = Text;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
