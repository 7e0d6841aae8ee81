using System.Windows;

namespace TelteNia
{
    public partial class App : Application
    {
    }
}
