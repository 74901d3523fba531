using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TELLERA.SyncManager.Console.Main
{
	/// <summary>
	/// A section heading: a label over a left-to-right gradient from BeginColor to EndColor.
	/// </summary>
	public class GLabel : Label
	{
		public Color BeginColor { get; set; }
		public Color EndColor { get; set; }

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (Width > 0 && Height > 0)
			{
				using (var brush = new LinearGradientBrush(ClientRectangle, BeginColor, EndColor, LinearGradientMode.Horizontal))
				{
					e.Graphics.FillRectangle(brush, ClientRectangle);
				}
			}
		}
	}
}
