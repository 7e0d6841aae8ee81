using System.Windows;

namespace TelteNia
{
    public partial class AddEditDictionaryDialog : Window
    {
        // 词库按这些语言名称存储词条
        private static readonly string[] Languages = { "中文", "英文", "日文", "韩文", "法文", "德文", "俄文", "西班牙文", "自动检测" };

        /// <summary>
        /// 确定后的新词条；取消时为 null
        /// </summary>
        public DictionaryEntry? Result { get; private set; }

        public AddEditDictionaryDialog(DictionaryEntry? entry)
        {
            InitializeComponent();
            SourceLanguageComboBox.ItemsSource = Languages;
            TargetLanguageComboBox.ItemsSource = Languages;

            // 新词条默认 英文 → 中文
            SourceTextBox.Text = entry?.SourceText ?? "";
            TargetTextBox.Text = entry?.TargetText ?? "";
            SourceLanguageComboBox.SelectedItem = entry?.SourceLanguage ?? "英文";
            TargetLanguageComboBox.SelectedItem = entry?.TargetLanguage ?? "中文";
            Title = entry == null ? "添加词条" : "编辑词条";
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Result = new DictionaryEntry
            {
                SourceText = SourceTextBox.Text,
                TargetText = TargetTextBox.Text,
                SourceLanguage = SourceLanguageComboBox.SelectedItem as string ?? "",
                TargetLanguage = TargetLanguageComboBox.SelectedItem as string ?? ""
            };
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
