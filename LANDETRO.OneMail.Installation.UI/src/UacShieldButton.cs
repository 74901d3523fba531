using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace LANDETRO.OneMail.Installation.UI
{
    /// <summary>
    /// A button that shows the UAC shield before its caption while its action needs elevation.
    /// </summary>
    public class UacShieldButton : Button
    {
        public static readonly DependencyProperty DesiresShieldProperty = DependencyProperty.Register(
            "DesiresShield", typeof(bool), typeof(UacShieldButton), new PropertyMetadata(false, OnDesiresShieldChanged));

        public bool DesiresShield
        {
            get { return (bool)GetValue(DesiresShieldProperty); }
            set { SetValue(DesiresShieldProperty, value); }
        }

        private static void OnDesiresShieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UacShieldButton)d).ContentTemplate = (bool)e.NewValue ? ShieldedTemplate() : null;
        }

        private static DataTemplate ShieldedTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
            var shield = new FrameworkElementFactory(typeof(Image));
            shield.SetValue(Image.SourceProperty, Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Shield.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(16, 16)));
            shield.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0));
            var caption = new FrameworkElementFactory(typeof(TextBlock));
            caption.SetBinding(TextBlock.TextProperty, new Binding());
            panel.AppendChild(shield);
            panel.AppendChild(caption);
            return new DataTemplate { VisualTree = panel };
        }
    }
}
