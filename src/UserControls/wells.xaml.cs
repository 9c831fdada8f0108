/*
 * Code-behind for a WPF user control whose construction only loads its markup.
 */
using WpfControls = System.Windows.Controls;

namespace VelteVel.UserControls {
    public partial class Wells : WpfControls.UserControl
    {
        /// <summary>
        /// Without InitializeComponent, the markup-defined content would never be built.
        /// </summary>
        public Wells() { InitializeComponent(); }
    }
}
