// Stand-in for the DevExpress bar manager and popup menu (namespace DevExpress.XtraBars): the program
// builds a menu but never shows it, so the menu and its items keep nothing here.
using System.ComponentModel;

namespace DevExpress.XtraBars
{
    public class BarManager : Component
    {
    }

    public class BarItem : Component
    {
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem(BarManager manager, string caption)
        {
        }
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public string Name { get; set; }
        public BarManager Manager { get; set; }

        public void AddItem(BarItem item)
        {
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
