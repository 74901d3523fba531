// Stand-in for the XPExplorerBar control library: a task pane of titled groups (expandos) of
// link-like task items, with only the members 014's main form sets. Colours and borders are kept
// and the groups' titles drawn with them; the designer's locations place the controls.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace XPExplorerBar
{
    public class Border
    {
        public Border(int left, int top, int right, int bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public int Left, Top, Right, Bottom;
    }

    public class TaskPaneSettings
    {
        public Color GradientStartColor { get; set; }
        public Color GradientEndColor { get; set; }
    }

    public class ExpandoSettings
    {
        public Color NormalBackColor { get; set; } = Color.White;
        public Color NormalBorderColor { get; set; }
        public Color SpecialBackColor { get; set; } = Color.White;
        public Color SpecialBorderColor { get; set; }
    }

    public class HeaderSettings
    {
        public Border NormalBorder { get; set; }
        public Color NormalBorderColor { get; set; }
        public Color NormalGradientStartColor { get; set; } = Color.Gainsboro;
        public Color NormalGradientEndColor { get; set; } = Color.Silver;
        public Color SpecialBorderColor { get; set; }
        public Color SpecialGradientStartColor { get; set; } = Color.Gray;
        public Color SpecialGradientEndColor { get; set; } = Color.Gainsboro;
        public Font TitleFont { get; set; }
        public bool TitleGradient { get; set; }
        public int TitleRadius { get; set; }
    }

    /// <summary>Adds controls to the control that owns the collection.</summary>
    public class ControlList<T> where T : Control
    {
        private readonly Control m_owner;

        internal ControlList(Control owner)
        {
            m_owner = owner;
        }

        public void AddRange(T[] controls)
        {
            m_owner.Controls.AddRange(controls);
        }
    }

    public class TaskPane : Panel, ISupportInitialize
    {
        public TaskPane()
        {
            Expandos = new ControlList<Expando>(this);
            AutoScroll = true;
        }

        public TaskPaneSettings CustomSettings { get; } = new TaskPaneSettings();

        public ControlList<Expando> Expandos { get; }

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (Brush b = new LinearGradientBrush(ClientRectangle.IsEmpty ? new Rectangle(0, 0, 1, 1) : ClientRectangle, CustomSettings.GradientStartColor, CustomSettings.GradientEndColor, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(b, ClientRectangle);
        }
    }

    public class Expando : Panel, ISupportInitialize
    {
        private const int HeaderHeight = 25;

        public Expando()
        {
            Items = new ControlList<Control>(this);
        }

        public bool AutoLayout { get; set; }
        public bool CanCollapse { get; set; }
        public int ExpandedHeight { get; set; }
        public bool SpecialGroup { get; set; }
        public ExpandoSettings CustomSettings { get; } = new ExpandoSettings();
        public HeaderSettings CustomHeaderSettings { get; } = new HeaderSettings();
        public ControlList<Control> Items { get; }

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(SpecialGroup ? CustomSettings.SpecialBackColor : CustomSettings.NormalBackColor);
            Rectangle header = new Rectangle(0, 0, Width, HeaderHeight);
            Color start = SpecialGroup ? CustomHeaderSettings.SpecialGradientStartColor : CustomHeaderSettings.NormalGradientStartColor;
            Color end = SpecialGroup ? CustomHeaderSettings.SpecialGradientEndColor : CustomHeaderSettings.NormalGradientEndColor;
            using (Brush b = new LinearGradientBrush(header, start, end, LinearGradientMode.Horizontal))
                e.Graphics.FillRectangle(b, header);
            TextRenderer.DrawText(e.Graphics, Text, CustomHeaderSettings.TitleFont ?? Font, new Rectangle(8, 0, Width - 8, HeaderHeight), SpecialGroup ? Color.White : ForeColor, TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>A link-like button of an expando.</summary>
    public class TaskItem : Button
    {
        public TaskItem()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            ForeColor = Color.Navy;
            Cursor = Cursors.Hand;
        }
    }
}
