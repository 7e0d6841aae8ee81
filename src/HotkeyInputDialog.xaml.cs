using System.Windows;
using System.Windows.Input;

namespace TelteNia
{
    public partial class HotkeyInputDialog : Window
    {
        private string capturedHotkey = "";

        public string CurrentHotkey { get; set; } = "";
        public string NewHotkey { get; private set; } = "";

        public HotkeyInputDialog()
        {
            InitializeComponent();
            // CurrentHotkey 由调用方在构造之后设置
            Loaded += (s, e) => CurrentHotkeyText.Text = $"当前快捷键：{CurrentHotkey}";
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 单独的修饰键或不带修饰键的按键返回空字符串，继续等待
            string hotkey = SettingsWindow.GetKeyString(e);
            if (hotkey != "")
            {
                capturedHotkey = hotkey;
                NewHotkeyText.Text = hotkey;
                e.Handled = true;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // 没有按下新组合键时保留当前快捷键
            NewHotkey = capturedHotkey != "" ? capturedHotkey : CurrentHotkey;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
