using System.Windows;
using VelteVel.Classes;

namespace VelteVel
{
    public partial class App : Application
    {
        // The ValroNix folder and its database exist before the first window: IPSettings saves into that folder.
        protected override void OnStartup(StartupEventArgs e)
        {
            DataAccess.CreateDatabaseIfMissing();
            base.OnStartup(e);
        }
    }
}
