// Stand-in for the platform's LORVAVEX.PROCNASA.Controls library: the "loading" panel a screen shows
// centred over itself while it works.
using System.Drawing;
using System.Windows.Forms;

namespace LORVAVEX.PROCNASA.Controls
{
    public class CTRL_LoadingSplash : UserControl
    {
        private readonly Label titulo = new Label { Dock = DockStyle.Top, Height = 32, TextAlign = ContentAlignment.MiddleCenter };
        private readonly Label detalle = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public CTRL_LoadingSplash()
        {
            titulo.Font = new Font(Font.FontFamily, 11, FontStyle.Bold);
            Size = new Size(420, 110);
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.White;
            Anchor = AnchorStyles.None;
            Visible = false;
            Controls.Add(detalle);
            Controls.Add(titulo);
        }

        public void ShowSplash(Control parent, string caption, string description)
        {
            if (Parent != parent) parent.Controls.Add(this);
            Location = new Point((parent.ClientSize.Width - Width) / 2, (parent.ClientSize.Height - Height) / 2);
            BringToFront();
            Visible = true;
            SetDescription(caption, description);
            Application.DoEvents();
        }

        public void SetDescription(string caption, string description)
        {
            titulo.Text = caption;
            detalle.Text = description;
            Refresh();
        }

        public void CloseSplash()
        {
            Visible = false;
        }
    }
}
