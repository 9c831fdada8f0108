/*
 * Shows a grid bound to an in-memory list of people. Each click of the add button appends a blank
 * Person, and the grid shows it as a new editable row through the collection's change
 * notifications.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        ObservableCollection<Person> people = new ObservableCollection<Person>();

        public Window1()
        {
            InitializeComponent();

            dataGrid.ItemsSource = people;
        }

        private void AddNewRow_Click(object sender, RoutedEventArgs e)
        {
            people.Add(new Person());
        }

        public class Person
        {
            public string Name { get; set; }
            public string Address { get; set; }
        }
    }
}
