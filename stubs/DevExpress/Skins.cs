// Stand-in for the DevExpress WinForms suite (no registry serves it): skins are not drawn, so these do nothing.
namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        public static void Register()
        {
        }
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        public static void EnableFormSkins()
        {
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Skin }

    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public LookAndFeelStyle Style { get; set; }
        public string SkinName { get; set; }
    }
}
