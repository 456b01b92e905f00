// Stand-in for DevExpress XtraBars (bar items) and its Ribbon: the ribbon is drawn as a plain ToolStrip
// showing each page's groups (a bold group caption followed by its items).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarItem
    {
        public string Caption { get; set; }
    }

    public class BarButtonItem : BarItem
    {
        public event ItemClickEventHandler ItemClick;
        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }

    public class BarSubItem : BarItem { }
}

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>Collection that tells its owner each time an element is added, so the ribbon redraws.</summary>
    public class RibbonCollection<T> : Collection<T>
    {
        private readonly Action<T> alAgregar;
        internal RibbonCollection(Action<T> alAgregar) { this.alAgregar = alAgregar; }
        public void AddRange(IEnumerable<T> elementos) { foreach (T e in elementos) Add(e); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); alAgregar(item); }
    }

    public class RibbonControl : Control
    {
        private readonly ToolStrip barra = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden };

        public RibbonControl()
        {
            Pages = new RibbonCollection<RibbonPage>(p => { p.Ribbon = this; Construir(); });
            Dock = DockStyle.Top;
            Height = 40;
            Controls.Add(barra);
        }

        public RibbonCollection<RibbonPage> Pages { get; }

        internal void Construir()
        {
            barra.Items.Clear();
            // Every page's groups are laid out in one strip and page Text is never shown, whereas
            // the DevExpress ribbon shows one page at a time, chosen by its tab.
            foreach (RibbonPage pagina in Pages)
                foreach (RibbonPageGroup grupo in pagina.Groups)
                {
                    if (barra.Items.Count > 0) barra.Items.Add(new ToolStripSeparator());
                    barra.Items.Add(new ToolStripLabel(grupo.Text) { Font = new Font(barra.Font, FontStyle.Bold) });
                    foreach (BarItem item in grupo.ItemLinks)
                    {
                        // The drop-down button opens with no entries, because BarSubItem here
                        // holds no links; in DevExpress a sub item opens a menu of its item links.
                        ToolStripItem boton = item is BarSubItem ? new ToolStripDropDownButton(item.Caption) : (ToolStripItem)new ToolStripButton(item.Caption);
                        if (item is BarButtonItem b) boton.Click += (s, e) => b.PerformClick();
                        barra.Items.Add(boton);
                    }
                }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Construir();
        }
    }

    public class RibbonPage
    {
        public RibbonPage() { Groups = new RibbonCollection<RibbonPageGroup>(g => { g.Page = this; Ribbon?.Construir(); }); }
        internal RibbonControl Ribbon;
        public string Text { get; set; }
        public RibbonCollection<RibbonPageGroup> Groups { get; }
    }

    public class RibbonPageGroup
    {
        public RibbonPageGroup() { ItemLinks = new RibbonCollection<BarItem>(i => Page?.Ribbon?.Construir()); }
        internal RibbonPage Page;
        public string Text { get; set; }
        public RibbonCollection<BarItem> ItemLinks { get; }
    }
}
