// Stand-in for CCWin.ImageButton of the third-party CCWin WinForms skin library: a control that
// paints the normal, hover or pressed image by mouse state and may have a transparent BackColor.
using System.Drawing;
using System.Windows.Forms;

namespace CCWin
{
    public class ImageButton : Control
    {
        private Image normal;
        private Image hover;
        private Image pressed;
        private bool over;
        private bool down;

        public ImageButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public void SetImages(Image normal, Image hover, Image pressed)
        {
            this.normal = normal;
            this.hover = hover;
            this.pressed = pressed;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Image img = down ? pressed : (over ? hover : normal);
            if (img != null)
            {
                e.Graphics.DrawImage(img, ClientRectangle);
            }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            over = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            over = false;
            down = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            down = e.Button == MouseButtons.Left;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            down = false;
            Invalidate();
            base.OnMouseUp(e);
        }
    }
}
