using System.Windows;
using VelteVel.Classes;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for Wells.xaml
    /// </summary>
    public partial class Wells : Window
    {
        public Wells()
        {
            // Loads the Wells.xaml layout; must run before its elements are used.
            InitializeComponent();
        }
    }
}
