namespace CANIO_Setup.GUI
{
    /// <summary>
    /// A tab of the setup page.
    /// </summary>
    interface ISetupTabViewModel
    {
        string Header { get; }
    }
}
