/*
 * Code-behind for a WPF user control whose layout is declared in XAML.
 */
using System.Windows.Controls;

namespace VelteVel.UserControls
{
    public partial class Rigs : UserControl
    {
        public Rigs()
        {
            // Builds the XAML-defined elements; they stay unusable until this runs.
            InitializeComponent();
        }
    }
}
