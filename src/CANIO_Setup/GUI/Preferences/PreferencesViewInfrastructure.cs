/*
 * Creates the preferences window and a view model wrapping the given Preferences object. It then
 * sets DataContext so the window's bindings read that view model.
 */
namespace CANIO_Setup.GUI.Preferences
{
    class PreferencesViewInfrastructure
    {
        public PreferencesView View { get; set; }
        public PreferencesViewModel ViewModel { get; set; }

        public PreferencesViewInfrastructure(CANIO_Setup.Preferences.Preferences Preferences)
        {
            View = new PreferencesView();
            ViewModel = new PreferencesViewModel(Preferences);
            View.DataContext = ViewModel;
        }
    }
}
