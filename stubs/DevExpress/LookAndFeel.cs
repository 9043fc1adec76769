// Stand-in for the DevExpress look-and-feel settings (DevExpress.LookAndFeel): no skins exist here,
// so a skin name is only stored.
namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public UserLookAndFeel()
        {
            UseDefaultLookAndFeel = true;
        }

        public string SkinName { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
    }
}
