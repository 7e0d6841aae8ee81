using System.Reflection;
using System.Windows;

namespace TelteNia
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            VersionText.Text = $"v{Assembly.GetExecutingAssembly().GetName().Version}";
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
