using System.Windows;
using System.Windows.Controls;

namespace LANDETRO.OneMail.Installation.UI
{
    public static class TextBlockUtils
    {
        /// <summary>
        /// When set to true on a TextBlock, its text becomes its tooltip (to read a long, cut path);
        /// false removes the tooltip.
        /// </summary>
        public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached(
            "AutoTooltip", typeof(bool), typeof(TextBlockUtils), new PropertyMetadata(false, OnAutoTooltipChanged));

        public static bool GetAutoTooltip(DependencyObject element) { return (bool)element.GetValue(AutoTooltipProperty); }
        public static void SetAutoTooltip(DependencyObject element, bool value) { element.SetValue(AutoTooltipProperty, value); }

        private static void OnAutoTooltipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock != null)
                textBlock.ToolTip = (bool)e.NewValue ? textBlock.Text : null;
        }
    }
}
