using System.Windows;

namespace BeamNg_Mod_installer
{
    public partial class App : Application
    {
    }
}
