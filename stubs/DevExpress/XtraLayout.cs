// Stand-in for DevExpress XtraLayout: a panel whose groups are GroupBoxes stacked from the top, each
// listing its items (optional caption + control) one under the other.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class LayoutControl : Panel
    {
        public LayoutControl() { AutoScroll = true; }

        public LayoutControlGroup AddGroup(string text)
        {
            var grupo = new LayoutControlGroup(text);
            Controls.Add(grupo);
            grupo.BringToFront();
            return grupo;
        }
    }

    /// <summary>
    /// A group here is a GroupBox in the panel's Controls, whereas in DevExpress groups and items
    /// are layout elements the LayoutControl draws, not child controls.
    /// </summary>
    public class LayoutControlGroup : GroupBox
    {
        private int siguiente = 20;

        internal LayoutControlGroup(string text)
        {
            Text = text;
            Dock = DockStyle.Top;
            Height = siguiente + 8;
        }

        public LayoutControlItem AddItem(string text, Control control)
        {
            var item = new LayoutControlItem(text, control) { Location = new Point(8, siguiente), Width = Width - 16, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            Controls.Add(item);
            siguiente += item.Height + 2;
            Height = siguiente + 8;
            return item;
        }
    }

    public class LayoutControlItem : Panel
    {
        private readonly Label etiqueta;
        private bool textVisible = true;

        internal LayoutControlItem(string text, Control control)
        {
            etiqueta = new Label { Text = text, AutoSize = true, Dock = DockStyle.Left };
            Height = Math.Max(control.Height, 22);
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            Controls.Add(etiqueta);
        }

        public bool TextVisible
        {
            get { return textVisible; }
            set { textVisible = value; etiqueta.Visible = value; }
        }
    }
}
