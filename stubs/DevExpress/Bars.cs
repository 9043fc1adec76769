// Stand-in for the DevExpress bar manager and popup menu (namespace DevExpress.XtraBars): the menu
// only holds its items here, since the program builds one but never shows it.
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.XtraBars
{
    public class BarManager : Component
    {
    }

    public class BarItem : Component
    {
        public BarItem(BarManager manager, string caption)
        {
            Manager = manager;
            Caption = caption;
        }

        public BarManager Manager { get; set; }
        public string Caption { get; set; }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem(BarManager manager, string caption) : base(manager, caption)
        {
        }
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        private readonly List<BarItem> items = new List<BarItem>();

        public PopupMenu(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public string Name { get; set; }
        public BarManager Manager { get; set; }

        public void AddItem(BarItem item)
        {
            items.Add(item);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
