namespace TELLERA.UI.UserControls.WPF
{
    public delegate void ToggleStateEventHandler(object sender, ToggleEventArgs e);
}
