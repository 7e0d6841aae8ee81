using System.Windows;

namespace TelteNia
{
    public enum CustomMessageBoxResult
    {
        Yes,
        No
    }

    /// <summary>
    /// 统一的消息框：消息在前，标题在后
    /// </summary>
    public static class CustomMessageBox
    {
        public static void ShowError(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowWarning(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowInformation(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static CustomMessageBoxResult ShowQuestion(string message, string title)
        {
            return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes
                ? CustomMessageBoxResult.Yes
                : CustomMessageBoxResult.No;
        }
    }
}
