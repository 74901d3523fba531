/*
 * Draws a label's text without painting any background, so whatever lies behind the control stays
 * visible. The window is created with an extra extended-style bit and background painting is
 * skipped. The text is drawn both from OnPaint and after the base window procedure handles message
 * 0xf. TextAlign and RightToLeft decide where the text goes, and each setter that changes the
 * result recreates the window handle.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TELLERA.Utils.UI
{
    public class TransparentLabel : Control
    {
        /// <summary>
        /// Alignment that DrawText reads; it starts at TopLeft.
        /// </summary>
        private ContentAlignment textAlign = ContentAlignment.TopLeft;

        public TransparentLabel()
        {
            // The label only shows text and is skipped when the user moves focus with Tab.
            this.TabStop = false;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parms = base.CreateParams;
                parms.ExStyle |= 0x20;
                return parms;
            }
        }

        /// <summary>
        /// Left empty so that nothing is erased under the text.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawText();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0xf)
            {
                this.DrawText();
            }
        }

        private void DrawText()
        {
            // Draws through a new Graphics for the control rather than the one in PaintEventArgs,
            // so the same routine serves both OnPaint and WndProc.
            using (Graphics graphics = this.CreateGraphics())
            {
                using (SolidBrush foreBrush = new SolidBrush(base.ForeColor))
                {
                    SizeF stringSize = graphics.MeasureString(this.Text, base.Font);
                    // Vertical offset: the top row keeps 0. For Height 30 and a text height of 14,
                    // middle gives (30-14)/2 = 8 and bottom gives 16.
                    float height = 0f;
                    switch (this.textAlign)
                    {
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.MiddleRight:
                            height = (base.Height - stringSize.Height) / 2f;
                            break;
                        case ContentAlignment.BottomLeft:
                        case ContentAlignment.BottomCenter:
                        case ContentAlignment.BottomRight:
                            height = base.Height - stringSize.Height;
                            break;
                    }
                    // Horizontal offset: left alignment uses -1 and right alignment uses Width
                    // minus the text width, and RightToLeft.Yes swaps the two. For Width 100 and a
                    // text width of 40, center gives 30 and right gives 60.
                    float width = -1f;
                    switch (this.textAlign)
                    {
                        case ContentAlignment.TopLeft:
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.BottomLeft:
                            if (this.RightToLeft == RightToLeft.Yes)
                            {
                                width = base.Width - stringSize.Width;
                            }
                            else
                            {
                                width = -1f;
                            }
                            break;
                        case ContentAlignment.TopCenter:
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.BottomCenter:
                            width = (base.Width - stringSize.Width) / 2f;
                            break;
                        case ContentAlignment.TopRight:
                        case ContentAlignment.MiddleRight:
                        case ContentAlignment.BottomRight:
                            if (this.RightToLeft == RightToLeft.Yes)
                            {
                                width = -1f;
                            }
                            else
                            {
                                width = base.Width - stringSize.Width;
                            }
                            break;
                    }
                    graphics.DrawString(this.Text, this.Font, foreBrush, width, height);
                }
            }
        }

        /// <summary>
        /// This setter and the ones below it store the value and then recreate the handle, so the
        /// window is rebuilt with the new setting.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                base.RecreateHandle();
            }
        }

        public override RightToLeft RightToLeft
        {
            get
            {
                return base.RightToLeft;
            }
            set
            {
                base.RightToLeft = value;
                base.RecreateHandle();
            }
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                base.RecreateHandle();
            }
        }

        public ContentAlignment TextAlign
        {
            get
            {
                return this.textAlign;
            }
            set
            {
                this.textAlign = value;
                base.RecreateHandle();
            }
        }
    }
}
