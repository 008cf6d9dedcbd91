/*
 * Pairs a CANIOViewModel with a CANIOView by making the model the view's DataContext; the string
 * constructor passes its file to the model's constructor.
 */
namespace GUI
{
    class CANIOViewInfrastructer
    {
        public CANIOViewModel Model { get; set; }
        public CANIOView View { get; set; }

        public CANIOViewInfrastructer()
        {
            Model = new CANIOViewModel();
            View = new CANIOView();
            View.DataContext = Model;
        }
        public CANIOViewInfrastructer(string File)
        {
            Model = new CANIOViewModel(File);
            View = new CANIOView();
            View.DataContext = Model;
        }
    }
}
