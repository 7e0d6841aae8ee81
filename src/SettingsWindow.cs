/*
 * Backs a settings window that loads a JSON settings object from the user's roaming
 * application-data folder, fills in missing defaults, copies each value into its control and
 * writes the whole object back to disk after nearly every change. Control handlers update fields
 * of one shared settings instance and call SaveSettings, which also reports success or failure in
 * the status line. Other features reach outside the window: the per-user Run registry key for
 * start-up, the merged resource dictionaries for the interface language, the owner window's
 * opacity and dictionary manager, and an HTTP download whose JSON is imported through a temporary
 * file. The constructor must load settings before the UI is initialized, because InitializeUI
 * reads every field.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace TelteNia
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Full path of the JSON settings file; fixed in the constructor before anything reads or
        /// writes it.
        /// </summary>
        private readonly string settingsPath;
        /// <summary>
        /// The single live settings object that all handlers change and SaveSettings serializes; it
        /// is replaced wholesale on load failure and on reset, so anyone still holding an earlier
        /// reference keeps the old instance.
        /// </summary>
        private Settings settings = null;
        /// <summary>
        /// Raised while InitializeUI copies values into controls and while the auto-start checkbox
        /// is rolled back, so handlers that test it skip their save logic.
        /// </summary>
        private bool isInitializingUI;
        /// <summary>
        /// Returned by GetCurrentApiKey whenever the user key is blank.
        /// </summary>
        private const string DEFAULT_DEEPSEEK_KEY = "你的默认key";
        
        // 添加公共属性访问settings
        public Settings AppSettings => settings;

        public SettingsWindow()
        {
            // Controls must exist before LoadSettings runs, because a save triggered while loading
            // writes to the status text, and InitializeUI fills these controls.
            InitializeComponent();
            
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string settingsFolder = Path.Combine(appDataPath, "MibeTraTranslator");
            // CreateDirectory does nothing if the folder already exists, and it guarantees the
            // later file write has a directory to write into.
            Directory.CreateDirectory(settingsFolder);
            settingsPath = Path.Combine(settingsFolder, "settings.json");
            
            LoadSettings();
            InitializeUI();
        }

        /// <summary>
        /// Reads the settings file or starts from defaults, then fills each blank hotkey with its
        /// default and saves once if at least one was filled, so the file on disk gains those
        /// defaults. A blank Language gets zh-CN but does not by itself trigger a save.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                // 加载配置
                if (File.Exists(settingsPath))
                {
                    string json = File.ReadAllText(settingsPath);
                    // A file holding the JSON literal null deserializes to null, so the fallback
                    // keeps settings non-null.
                    settings = JsonSerializer.Deserialize<Settings>(json) ?? new Settings();
                }
                else
                {
                    settings = new Settings();
                }
                // 确保Language字段初始化
                if (string.IsNullOrEmpty(settings.Language))
                {
                    settings.Language = "zh-CN";
                }
                // 确保快捷键字段有默认值
                bool needsSave = false;
                if (string.IsNullOrEmpty(settings.ManualTranslateHotkey))
                {
                    settings.ManualTranslateHotkey = "Ctrl+Enter";
                    needsSave = true;
                }
                if (string.IsNullOrEmpty(settings.CopyResultHotkey))
                {
                    settings.CopyResultHotkey = "Ctrl+Shift+C";
                    needsSave = true;
                }
                if (string.IsNullOrEmpty(settings.AddToDictionaryHotkey))
                {
                    settings.AddToDictionaryHotkey = "Ctrl+D";
                    needsSave = true;
                }
                if (string.IsNullOrEmpty(settings.ToggleTopMostHotkey))
                {
                    settings.ToggleTopMostHotkey = "Ctrl+T";
                    needsSave = true;
                }
                if (string.IsNullOrEmpty(settings.ClearAllHotkey))
                {
                    settings.ClearAllHotkey = "Ctrl+Delete";
                    needsSave = true;
                }
                if (string.IsNullOrEmpty(settings.ToggleWindowHotkey))
                {
                    settings.ToggleWindowHotkey = "Ctrl+Home";
                    needsSave = true;
                }
                if (string.IsNullOrEmpty(settings.ScreenshotHotkey))
                {
                    settings.ScreenshotHotkey = "F1";
                    needsSave = true;
                }
                // One write at most, even when several hotkeys were blank.
                if (needsSave)
                {
                    SaveSettings();
                }
            }
            catch (Exception)
            {
                // Any read or parse error lands here: defaults are used in memory, the hotkey
                // fields stay blank (the hotkey labels later show defaults instead), and the file
                // on disk is left untouched until the next save.
                settings = new Settings();
                // 确保Language字段初始化
                settings.Language = "zh-CN";
            }
        }

        /// <summary>
        /// Serializes the whole settings object and overwrites the file each time; every handler in
        /// this window funnels through here. Failures are not rethrown, only shown in the status
        /// line, so after an error the in-memory values can differ from the file.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
                string json = JsonSerializer.Serialize(settings, options);
                File.WriteAllText(settingsPath, json);
                // Uses the localized message from the current resource dictionary when present,
                // otherwise the built-in Chinese text.
                UpdateStatus((Application.Current.Resources["StatusSaved"]?.ToString() ?? "设置已保存"), false);
            }
            catch (Exception ex)
            {
                UpdateStatus("保存设置失败: " + ex.Message, true);
            }
        }

        // 判断当前界面资源字典的语言，确保与settings.Language一致
        private void SyncCurrentLanguage()
        {
            // 获取当前语言资源字典，判断是zh-CN还是en-US
            var dict = Application.Current.Resources.MergedDictionaries.FirstOrDefault(d => d.Source != null && (d.Source.OriginalString.Contains("Strings.zh-CN.xaml") || d.Source.OriginalString.Contains("Strings.en-US.xaml")));
            // The language is inferred from the first merged dictionary whose source names either
            // string file; any match that is not the en-US file counts as zh-CN, and with no match
            // the stored setting is kept.
            if (dict != null)
            {
                string lang = dict.Source.OriginalString.Contains("Strings.en-US.xaml") ? "en-US" : "zh-CN";
                if (settings.Language != lang)
                {
                    settings.Language = lang;
                    SaveSettings(); // 语言切换时统一保存
                }
            }
        }

        /// <summary>
        /// Copies each setting into its control, then attaches change handlers. The handlers are
        /// attached only after the values are assigned, so the initial assignments do not each
        /// trigger a save.
        /// </summary>
        private void InitializeUI()
        {
            isInitializingUI = true;
            // Runs first so the stored language matches the loaded resources before the combo box
            // index is chosen from it.
            SyncCurrentLanguage();
            // 应用到UI
            StartMinimizedCheckBox.IsChecked = settings.StartMinimized;
            TopMostCheckBox.IsChecked = settings.AlwaysOnTop;
            
            // 检查注册表中的实际状态，修正设置值
            bool actualAutoStart = CheckAutoStartStatus();
            AutoStartCheckBox.IsChecked = actualAutoStart;
            
            // 如果设置值与实际状态不符，更新设置
            if (settings.AutoStart != actualAutoStart)
            {
                settings.AutoStart = actualAutoStart;
                SaveSettings();
            }
            
            DelaySlider.Value = settings.AutoTranslateDelay;
            // For a delay of 1.5 this shows "1.5" followed by the localized seconds suffix.
            DelayValueText.Text = $"{settings.AutoTranslateDelay:F1}" + (Application.Current.Resources["Seconds"]?.ToString() ?? "秒");
            AutoTranslateCheckBox.IsChecked = settings.AutoTranslate;
            SoundNotificationCheckBox.IsChecked = settings.EnableSoundEffects;
            AutoBackupCheckBox.IsChecked = settings.AutoBackupDictionary;
            PreloadDictionaryCheckBox.IsChecked = settings.PreloadDictionary;
            ShowDictionaryCountCheckBox.IsChecked = settings.ShowDictionaryCount;
            AutoAddToDictionaryCheckBox.IsChecked = settings.AutoAddToDictionary;
            
            // 添加新勾选框的初始化
            ClipboardMonitoringCheckBox.IsChecked = settings.ClipboardMonitoring;
            WordSelectionTranslationCheckBox.IsChecked = settings.WordSelectionTranslation;
            
            OpacitySlider.Value = settings.WindowOpacity;
            // Opacity is stored as a fraction, so 0.85 displays as "85" plus the percent suffix;
            // F0 rounds to a whole number.
            OpacityValueText.Text = $"{settings.WindowOpacity * 100:F0}" + (Application.Current.Resources["Percent"]?.ToString() ?? "%");
            ShowTrayIconCheckBox.IsChecked = settings.ShowTrayIcon;
            MinimizeToTrayCheckBox.IsChecked = settings.MinimizeToTray;
            DebugModeCheckBox.IsChecked = settings.DebugMode;
            LogTranslationCheckBox.IsChecked = settings.LogTranslation;
            CheckUpdateCheckBox.IsChecked = settings.CheckUpdate;
            
            // 初始化快捷键文本框
            this.Loaded += (s, e) => SetupHotkeyTextBoxes();
            
            // 初始化API密钥
            ApiKeyBox.Password = settings.UserApiKey;
            
            // 初始化语言选项
            if (settings.Language == "en-US") LanguageComboBox.SelectedIndex = 1; else LanguageComboBox.SelectedIndex = 0;
            // Cleared before the handlers below are attached; from here on, checkbox changes are
            // saved. The language index is 1 only for en-US, and any other value selects index 0.
            isInitializingUI = false;
            
            // 绑定事件
            StartMinimizedCheckBox.Checked += Setting_Changed;
            StartMinimizedCheckBox.Unchecked += Setting_Changed;
            TopMostCheckBox.Checked += Setting_Changed;
            TopMostCheckBox.Unchecked += Setting_Changed;
            AutoStartCheckBox.Checked += AutoStartCheckBox_Checked;
            AutoStartCheckBox.Unchecked += AutoStartCheckBox_Checked;
            AutoTranslateCheckBox.Checked += AutoTranslateCheckBox_Checked;
            AutoTranslateCheckBox.Unchecked += AutoTranslateCheckBox_Checked;
            SoundNotificationCheckBox.Checked += SoundNotificationCheckBox_Checked;
            SoundNotificationCheckBox.Unchecked += SoundNotificationCheckBox_Checked;
            AutoBackupCheckBox.Checked += Setting_Changed;
            AutoBackupCheckBox.Unchecked += Setting_Changed;
            PreloadDictionaryCheckBox.Checked += Setting_Changed;
            PreloadDictionaryCheckBox.Unchecked += Setting_Changed;
            ShowDictionaryCountCheckBox.Checked += ShowDictionaryCountCheckBox_Checked;
            ShowDictionaryCountCheckBox.Unchecked += ShowDictionaryCountCheckBox_Checked;
            AutoAddToDictionaryCheckBox.Checked += AutoAddToDictionaryCheckBox_Checked;
            AutoAddToDictionaryCheckBox.Unchecked += AutoAddToDictionaryCheckBox_Checked;
            
            // 绑定新功能的事件
            ClipboardMonitoringCheckBox.Checked += ClipboardMonitoringCheckBox_Checked;
            ClipboardMonitoringCheckBox.Unchecked += ClipboardMonitoringCheckBox_Checked;
            WordSelectionTranslationCheckBox.Checked += WordSelectionTranslationCheckBox_Checked;
            WordSelectionTranslationCheckBox.Unchecked += WordSelectionTranslationCheckBox_Checked;
            
            ShowTrayIconCheckBox.Checked += ShowTrayIconCheckBox_Checked;
            ShowTrayIconCheckBox.Unchecked += ShowTrayIconCheckBox_Checked;
            MinimizeToTrayCheckBox.Checked += MinimizeToTrayCheckBox_Checked;
            MinimizeToTrayCheckBox.Unchecked += MinimizeToTrayCheckBox_Checked;
            DebugModeCheckBox.Checked += Setting_Changed;
            DebugModeCheckBox.Unchecked += Setting_Changed;
            LogTranslationCheckBox.Checked += LogTranslationCheckBox_Checked;
            LogTranslationCheckBox.Unchecked += LogTranslationCheckBox_Checked;
            CheckUpdateCheckBox.Checked += CheckUpdateCheckBox_Checked;
            CheckUpdateCheckBox.Unchecked += CheckUpdateCheckBox_Checked;
            
            // 显示默认面板
            ShowPanel(GeneralPanel);
            // The General panel and its button are the initial selection.
            UpdateButtonStates(GeneralButton);
        }

        // 设置快捷键文本框的显示
        private void SetupHotkeyTextBoxes()
        {
            // Each label shows the stored hotkey or, when that is blank, the same default
            // LoadSettings would assign; this runs on Loaded and again after a reset.
            try
            {
                // 设置各个快捷键文本框的内容
                SetHotkeyTextBox(ManualTranslateHotkeyTextBox, settings.ManualTranslateHotkey, "Ctrl+Enter");
                SetHotkeyTextBox(CopyResultHotkeyTextBox, settings.CopyResultHotkey, "Ctrl+Shift+C");
                SetHotkeyTextBox(AddToDictionaryHotkeyTextBox, settings.AddToDictionaryHotkey, "Ctrl+D");
                SetHotkeyTextBox(ToggleTopMostHotkeyTextBox, settings.ToggleTopMostHotkey, "Ctrl+T");
                SetHotkeyTextBox(ClearAllHotkeyTextBox, settings.ClearAllHotkey, "Ctrl+Delete");
                SetHotkeyTextBox(ToggleWindowHotkeyTextBox, settings.ToggleWindowHotkey, "Ctrl+Home");
                SetHotkeyTextBox(ScreenshotHotkeyTextBox, settings.ScreenshotHotkey, "F1");
                
                // 强制更新布局
                this.UpdateLayout();
            }
            catch (Exception ex)
            {
                // Errors here are shown in a modal box rather than in the status line.
                CustomMessageBox.ShowError("设置快捷键时出错: " + ex.Message, "错误");
            }
        }
        
        /// <summary>
        /// Returns quietly for a null label. Besides the text, it sets white foreground,
        /// transparent background and a fixed font size and weight as local values, so they take
        /// precedence over any style.
        /// </summary>
        private void SetHotkeyTextBox(TextBlock textBlock, string value, string defaultValue)
        {
            if (textBlock == null) return;
            
            // 设置文本
            textBlock.Text = string.IsNullOrEmpty(value) ? defaultValue : value;
            
            // 确保可见性
            textBlock.Foreground = new SolidColorBrush(Colors.White);
            textBlock.Background = Brushes.Transparent;
            textBlock.FontSize = 12;
            textBlock.FontWeight = FontWeights.Normal;
            
            // 强制更新
            textBlock.UpdateLayout();
            textBlock.InvalidateVisual();
        }
        
        // 快捷键文本框点击事件
        private void HotkeyTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any click on a hotkey label opens the capture dialog for that label.
            if (sender is TextBlock textBlock)
            {
                ShowHotkeyDialog(textBlock);
            }
        }
        
        // 显示快捷键输入对话框
        private void ShowHotkeyDialog(TextBlock textBlock)
        {
            // The dialog starts from the label's current text and is modal to this window.
            var dialog = new HotkeyInputDialog
            {
                Owner = this,
                CurrentHotkey = textBlock.Text
            };
            
            // Only an explicit true result applies the new hotkey; cancelling or closing the
            // dialog leaves the label and settings unchanged.
            if (dialog.ShowDialog() == true)
            {
                // 更新快捷键显示
                textBlock.Text = dialog.NewHotkey;
                // 保存设置
                SaveHotkeyFromTextBlock(textBlock);
            }
        }
        
        // 从文本框保存快捷键设置
        private void SaveHotkeyFromTextBlock(TextBlock textBlock)
        {
            // The label's Name selects which settings field receives its text; a name matching no
            // case changes nothing, but the settings are still saved. An empty text is stored as
            // empty and becomes the default again on the next load.
            string newHotkey = textBlock.Text;
            
            // 根据文本框名称更新对应的设置
            switch (textBlock.Name)
            {
                case "ManualTranslateHotkeyTextBox":
                    settings.ManualTranslateHotkey = newHotkey;
                    break;
                case "CopyResultHotkeyTextBox":
                    settings.CopyResultHotkey = newHotkey;
                    break;
                case "AddToDictionaryHotkeyTextBox":
                    settings.AddToDictionaryHotkey = newHotkey;
                    break;
                case "ToggleTopMostHotkeyTextBox":
                    settings.ToggleTopMostHotkey = newHotkey;
                    break;
                case "ClearAllHotkeyTextBox":
                    settings.ClearAllHotkey = newHotkey;
                    break;
                case "ToggleWindowHotkeyTextBox":
                    settings.ToggleWindowHotkey = newHotkey;
                    break;
                case "ScreenshotHotkeyTextBox":
                    settings.ScreenshotHotkey = newHotkey;
                    break;
            }
            
            SaveSettings();
            // Overwrites the saved message that SaveSettings has just written.
            UpdateStatus("快捷键已更新", false);
        }

        /// <summary>
        /// Shared handler for several checkboxes: it rereads every checkbox rather than only the
        /// sender, so any one change re-stores all of these fields together. A null IsChecked
        /// (indeterminate) is stored as false.
        /// </summary>
        private void Setting_Changed(object sender, RoutedEventArgs e)
        {
            // 防止在初始化过程中触发
            if (settings == null || isInitializingUI) return;
            // 更新设置
            settings.StartMinimized = StartMinimizedCheckBox.IsChecked ?? false;
            settings.AlwaysOnTop = TopMostCheckBox.IsChecked ?? false;
            settings.AutoTranslate = AutoTranslateCheckBox.IsChecked ?? false;
            settings.EnableSoundEffects = SoundNotificationCheckBox.IsChecked ?? false;
            settings.AutoBackupDictionary = AutoBackupCheckBox.IsChecked ?? false;
            settings.PreloadDictionary = PreloadDictionaryCheckBox.IsChecked ?? false;
            settings.ShowDictionaryCount = ShowDictionaryCountCheckBox.IsChecked ?? false;
            settings.AutoAddToDictionary = AutoAddToDictionaryCheckBox.IsChecked ?? false;
            
            // 添加新勾选框的保存
            settings.ClipboardMonitoring = ClipboardMonitoringCheckBox.IsChecked ?? false;
            settings.WordSelectionTranslation = WordSelectionTranslationCheckBox.IsChecked ?? false;
            
            settings.ShowTrayIcon = ShowTrayIconCheckBox.IsChecked ?? false;
            settings.MinimizeToTray = MinimizeToTrayCheckBox.IsChecked ?? false;
            settings.DebugMode = DebugModeCheckBox.IsChecked ?? false;
            settings.LogTranslation = LogTranslationCheckBox.IsChecked ?? false;
            settings.CheckUpdate = CheckUpdateCheckBox.IsChecked ?? false;
            SaveSettings();
        }

        /// <summary>
        /// Stores the new delay and refreshes its label on each value change, saving every time.
        /// The null checks skip calls that arrive before the text block or the settings object
        /// exists.
        /// </summary>
        private void DelaySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DelayValueText != null && settings != null)
            {
                settings.AutoTranslateDelay = DelaySlider.Value;
                DelayValueText.Text = $"{DelaySlider.Value:F1}" + (Application.Current.Resources["Seconds"]?.ToString() ?? "秒");
                SaveSettings();
            }
        }

        /// <summary>
        /// Follows the same pattern as the delay slider, and also previews the value live on the
        /// owner window.
        /// </summary>
        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (OpacityValueText != null && settings != null)
            {
                settings.WindowOpacity = OpacitySlider.Value;
                OpacityValueText.Text = $"{OpacitySlider.Value * 100:F0}" + (Application.Current.Resources["Percent"]?.ToString() ?? "%");
                
                if (Owner != null)
                {
                    // Applied at once so the user sees the effect; OnClosed applies the stored
                    // value again when the window closes.
                    Owner.Opacity = OpacitySlider.Value;
                }
                SaveSettings();
            }
        }

        /// <summary>
        /// Opens the local (non-roaming) application-data subfolder in Explorer, creating it first
        /// so Explorer is never pointed at a missing path. This base folder differs from the
        /// roaming one that holds settings.json.
        /// </summary>
        private void OpenDictionaryFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string folder = Path.Combine(appDataPath, "MibeTraTranslator");
                Directory.CreateDirectory(folder);
                
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer",
                    Arguments = folder,
                    UseShellExecute = true
                });
                UpdateStatus("已打开词库文件夹", false);
            }
            catch (Exception ex)
            {
                UpdateStatus("无法打开文件夹: " + ex.Message, true);
            }
        }

        /// <summary>
        /// After confirmation, replaces the settings object with fresh defaults, pushes them into
        /// the controls and hotkey labels, and saves. SetupHotkeyTextBoxes is called directly
        /// because the window's Loaded event has already occurred.
        /// </summary>
        private void ResetSettings_Click(object sender, RoutedEventArgs e)
        {
            var result = CustomMessageBox.ShowQuestion("确定要重置所有设置到默认值吗？\n此操作无法撤销。", "确认重置");
            
            if (result == CustomMessageBoxResult.Yes)
            {
                settings = new Settings();
                // InitializeUI also reconciles the auto-start flag with the registry, so a reset
                // leaves an existing start-up entry in place and keeps the box checked.
                InitializeUI();
                SetupHotkeyTextBoxes();
                SaveSettings();
                UpdateStatus("所有设置已重置", false);
            }
        }

        /// <summary>
        /// Each handler has already saved its change; this writes the settings once more and keeps
        /// the window open.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            // 应用后保留窗口打开
        }

        /// <summary>
        /// Saves and then closes; OnClosed then restores the owner's opacity from settings.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            Close();
        }

        /// <summary>
        /// Closes without an extra save; values changed earlier were already written by their
        /// handlers.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DragMove is only valid while the left button is pressed, hence the button check.
        /// </summary>
        private void SettingsWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 允许通过拖动移动窗口
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// The null check skips calls that arrive before the status text block exists. Errors show
        /// in orange-red, other messages in light grey.
        /// </summary>
        private void UpdateStatus(string message, bool isError)
        {
            if (StatusText != null)
            {
                StatusText.Text = message;
                StatusText.Foreground = isError ? Brushes.OrangeRed : Brushes.LightGray;
            }
        }

        #region 面板切换和按钮状态管理

        /// <summary>
        /// Each navigation handler shows one panel and highlights its button; the two calls must
        /// name the same section.
        /// </summary>
        private void GeneralButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(GeneralPanel);
            UpdateButtonStates(GeneralButton);
        }

        private void TranslationButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(TranslationPanel);
            UpdateButtonStates(TranslationButton);
        }

        private void DictionaryButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(DictionaryPanel);
            UpdateButtonStates(DictionaryButton);
        }

        private void InterfaceButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(InterfacePanel);
            UpdateButtonStates(InterfaceButton);
        }

        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(AdvancedPanel);
            UpdateButtonStates(AdvancedButton);
        }

        private void HotkeyButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(HotkeyPanel);
            UpdateButtonStates(HotkeyButton);
        }

        private void ApiKeyButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(ApiKeyPanel);
            UpdateButtonStates(ApiKeyButton);
        }

        /// <summary>
        /// 显示指定的面板
        /// </summary>
        /// <param name="panel">要显示的面板</param>
        private void ShowPanel(StackPanel panel)
        {
            // 隐藏所有面板
            GeneralPanel.Visibility = Visibility.Collapsed;
            TranslationPanel.Visibility = Visibility.Collapsed;
            DictionaryPanel.Visibility = Visibility.Collapsed;
            InterfacePanel.Visibility = Visibility.Collapsed;
            AdvancedPanel.Visibility = Visibility.Collapsed;
            HotkeyPanel.Visibility = Visibility.Collapsed;
            ApiKeyPanel.Visibility = Visibility.Collapsed;
            
            // 显示指定面板
            panel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears the background of all seven navigation buttons, then gives only the active one
        /// the fixed highlight colour, so the previous selection never stays highlighted.
        /// </summary>
        private void UpdateButtonStates(Button activeButton)
        {
            GeneralButton.Background = Brushes.Transparent;
            TranslationButton.Background = Brushes.Transparent;
            DictionaryButton.Background = Brushes.Transparent;
            InterfaceButton.Background = Brushes.Transparent;
            AdvancedButton.Background = Brushes.Transparent;
            HotkeyButton.Background = Brushes.Transparent;
            ApiKeyButton.Background = Brushes.Transparent;
            activeButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CAF50"));
        }
        #endregion

        #region 开机启动相关

        /// <summary>
        /// Writes or removes the Run registry entry to match the checkbox, then saves the flag. On
        /// failure the box and the flag revert to the previous state; isInitializingUI is raised
        /// around the revert so the Checked or Unchecked event it raises returns at the guard
        /// instead of touching the registry again.
        /// </summary>
        private void AutoStartCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null && !isInitializingUI)
            {
                bool shouldAutoStart = AutoStartCheckBox.IsChecked ?? false;
                settings.AutoStart = shouldAutoStart;
                
                try
                {
                    SetAutoStart(shouldAutoStart);
                    UpdateStatus(shouldAutoStart ? "开机启动已启用" : "开机启动已禁用", false);
                }
                catch (Exception ex)
                {
                    // 如果操作失败，回滚状态；回滚时不再触发本处理程序
                    isInitializingUI = true;
                    AutoStartCheckBox.IsChecked = !shouldAutoStart;
                    isInitializingUI = false;
                    settings.AutoStart = !shouldAutoStart;
                    UpdateStatus("设置开机启动失败: " + ex.Message, true);
                }
                
                // Reached after both success and rollback, so the file always matches the final
                // checkbox state.
                SaveSettings();
            }
        }

        /// <summary>
        /// Opens the per-user Run key for writing. Enabling stores the quoted executable path under
        /// a fixed value name; disabling deletes that value only if it exists. Every failure,
        /// including a missing key, is rethrown as a plain Exception whose message the caller shows
        /// in the status line.
        /// </summary>
        private void SetAutoStart(bool autoStart)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (key == null)
                        throw new Exception("无法访问注册表");
                        
                    // The main module path is preferred, with the assembly location as fallback; a
                    // path ending in lower-case ".dll" is replaced by the process path so the
                    // entry launches an executable.
                    if (autoStart)
                    {
                        // 启用开机启动 - 获取程序路径
                        string exePath = Process.GetCurrentProcess().MainModule?.FileName ?? 
                                        System.Reflection.Assembly.GetExecutingAssembly().Location;
                        
                        // 如果是.dll文件，需要转换为.exe
                        if (exePath.EndsWith(".dll"))
                        {
                            exePath = Environment.ProcessPath ?? exePath;
                        }
                        
                        // Quotes keep a path containing spaces intact as a single command.
                        key.SetValue("艾伦翻译助手", $"\"{exePath}\"");
                    }
                    else
                    {
                        // 禁用开机启动 - 删除注册表项
                        if (key.GetValue("艾伦翻译助手") != null)
                        {
                            key.DeleteValue("艾伦翻译助手");
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Rewrapped so the caller shows a message asking the user to run with elevated
                // rights.
                throw new Exception("权限不足，请以管理员身份运行程序");
            }
            catch (Exception ex)
            {
                throw new Exception($"注册表操作失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Reports auto-start as enabled whenever the Run key holds the value name at all, whatever
        /// path it contains; any failure reads as disabled.
        /// </summary>
        private bool CheckAutoStartStatus()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false))
                {
                    if (key == null)
                        return false;
                        
                    object value = key.GetValue("艾伦翻译助手");
                    return value != null;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region 高级设置相关
        /// <summary>
        /// Unlike Setting_Changed, these dedicated handlers check only for null settings, not
        /// isInitializingUI, and each updates just its own field before saving.
        /// </summary>
        private void AutoTranslateCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.AutoTranslate = AutoTranslateCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }

        private void SoundNotificationCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.EnableSoundEffects = SoundNotificationCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }

        private void ShowDictionaryCountCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.ShowDictionaryCount = ShowDictionaryCountCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }

        private void AutoAddToDictionaryCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.AutoAddToDictionary = AutoAddToDictionaryCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }

        /// <summary>
        /// Also reports the new state in the status line, replacing the saved message.
        /// </summary>
        private void ClipboardMonitoringCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.ClipboardMonitoring = ClipboardMonitoringCheckBox.IsChecked ?? false;
                SaveSettings();
                UpdateStatus(settings.ClipboardMonitoring ? "剪切板监听已启用" : "剪切板监听已禁用", false);
            }
        }

        private void WordSelectionTranslationCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.WordSelectionTranslation = WordSelectionTranslationCheckBox.IsChecked ?? false;
                SaveSettings();
                UpdateStatus(settings.WordSelectionTranslation ? "划词翻译已启用" : "划词翻译已禁用", false);
            }
        }

        private void ShowTrayIconCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.ShowTrayIcon = ShowTrayIconCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }

        private void MinimizeToTrayCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.MinimizeToTray = MinimizeToTrayCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }

        private void LogTranslationCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.LogTranslation = LogTranslationCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }

        private void CheckUpdateCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings != null)
            {
                settings.CheckUpdate = CheckUpdateCheckBox.IsChecked ?? false;
                SaveSettings();
            }
        }
        #endregion

        #region 词库相关

        /// <summary>
        /// Builds its own DictionaryManager to read the statistics, whereas the server import uses
        /// the owner's instance.
        /// </summary>
        private void DictionaryStats_Click(object sender, RoutedEventArgs e)
        {
            var dictionaryManager = new DictionaryManager();
            var stats = dictionaryManager.GetStatistics();
            
            CustomMessageBox.ShowInformation($"词库统计信息：\n\n总条目数：{stats.Count}\n累计使用：{stats.Usage}", "词库统计");
        }

        /// <summary>
        /// async void because it is an event handler; exceptions from the import are caught inside
        /// DownloadAndImportServerDictionary, so none escape to the dispatcher from there.
        /// </summary>
        private async void ImportServerDictionary_Click(object sender, RoutedEventArgs e)
        {
            var result = CustomMessageBox.ShowQuestion(
                "确定要从服务器导入词库吗？\n\n这将下载最新的服务器词库并添加到您的本地词库中。\n现有词库不会被删除，相同词条会被更新。",
                "导入服务器词库");
                
            if (result == CustomMessageBoxResult.Yes)
            {
                await DownloadAndImportServerDictionary();
            }
        }

        /// <summary>
        /// Downloads the dictionary JSON with a 30-second timeout and rejects non-success or blank
        /// responses. It then writes the body to a temporary UTF-8 file and hands that path to the
        /// owner window's dictionary manager, so the dictionary held by the main window is the one
        /// updated. The temporary file is deleted whatever the import result.
        /// </summary>
        private async Task DownloadAndImportServerDictionary()
        {
            try
            {
                UpdateStatus("正在连接服务器...", false);
                
                using (var httpClient = new HttpClient())
                {
                    // 设置超时时间
                    httpClient.Timeout = TimeSpan.FromSeconds(30);
                    
                    UpdateStatus("正在下载服务器词库...", false);
                    
                    // 下载词库文件
                    var response = await httpClient.GetAsync("https://files.example/autoupload/dictionary.json");
                    
                    // Returns early with both a status line and a modal error; the using block
                    // still disposes the HttpClient.
                    if (!response.IsSuccessStatusCode)
                    {
                        UpdateStatus($"下载失败：HTTP {response.StatusCode}", true);
                        CustomMessageBox.ShowError($"无法下载服务器词库。\n状态码：{response.StatusCode}\n请检查网络连接。", "下载失败");
                        return;
                    }
                    
                    var jsonContent = await response.Content.ReadAsStringAsync();
                    
                    // Whitespace-only content is treated as empty and never reaches the importer.
                    if (string.IsNullOrWhiteSpace(jsonContent))
                    {
                        UpdateStatus("下载的词库文件为空", true);
                        CustomMessageBox.ShowError("下载的词库文件为空，请稍后重试。", "下载失败");
                        return;
                    }
                    
                    UpdateStatus("正在导入词库...", false);
                    
                    // 临时保存文件
                    var tempPath = Path.GetTempFileName();
                    // GetTempFileName has already created an empty file; this overwrites it with
                    // the downloaded text.
                    await File.WriteAllTextAsync(tempPath, jsonContent, Encoding.UTF8);
                    
                    // The owner must be a MainWindow: the direct cast provides the dictionary
                    // manager that performs the merge.
                    try
                    {
                        // 使用DictionaryManager导入词库
                        var dictionaryManager = ((MainWindow)Owner).DictionaryManager;
                        bool importSuccess = await dictionaryManager.ImportDictionary(tempPath);
                        
                        if (importSuccess)
                        {
                            UpdateStatus("服务器词库导入成功！", false);
                            
                            // 获取导入后的统计信息
                            var stats = dictionaryManager.GetStatistics();
                            CustomMessageBox.ShowInformation(
                                $"服务器词库导入成功！\n\n" +
                                $"当前词库统计：\n" +
                                $"总条目数：{stats.Count}\n" +
                                $"累计使用：{stats.Usage}",
                                "导入成功");
                        }
                        else
                        {
                            UpdateStatus("词库导入失败", true);
                            CustomMessageBox.ShowError("词库文件格式错误或导入失败，请稍后重试。", "导入失败");
                        }
                    }
                    finally
                    {
                        // 清理临时文件
                        try { if (File.Exists(tempPath)) File.Delete(tempPath); } catch { }
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                UpdateStatus("网络连接失败", true);
                CustomMessageBox.ShowError($"网络连接失败：{ex.Message}\n\n请检查网络连接后重试。", "网络错误");
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports that its Timeout has expired by throwing
                // TaskCanceledException, so this branch covers the 30-second limit.
                UpdateStatus("下载超时", true);
                CustomMessageBox.ShowWarning("下载超时，请检查网络连接后重试。", "下载超时");
            }
            catch (Exception ex)
            {
                // Any other exception ends here, including failures inside the importer.
                UpdateStatus("导入失败：" + ex.Message, true);
                CustomMessageBox.ShowError("导入服务器词库时发生错误：" + ex.Message, "错误");
            }
        }

        #endregion

        /// <summary>
        /// Writes the current settings to a user-chosen file, serialized the same way as
        /// SaveSettings; the default file name carries a date-time stamp to the second. The path of
        /// settings.json itself is unchanged.
        /// </summary>
        private void ExportSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new SaveFileDialog
                {
                    Filter = "JSON文件 (*.json)|*.json",
                    FileName = $"艾伦翻译助手设置_{DateTime.Now:yyyyMMdd_HHmmss}.json"
                };
                
                if (dialog.ShowDialog() == true)
                {
                    JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
                    string json = JsonSerializer.Serialize(settings, options);
                    File.WriteAllText(dialog.FileName, json);
                    UpdateStatus("设置已导出", false);
                }
            }
            catch (Exception ex)
            {
                UpdateStatus("导出设置失败: " + ex.Message, true);
            }
        }

        private void SaveApiKey_Click(object sender, RoutedEventArgs e)
        {
            // Trimming means a whitespace-only entry is stored as empty, and GetCurrentApiKey then
            // falls back to the default.
            settings.UserApiKey = ApiKeyBox.Password.Trim();
            SaveSettings();
            UpdateStatus("API密钥已保存", false);
        }

        private void ClearApiKey_Click(object sender, RoutedEventArgs e)
        {
            ApiKeyBox.Password = "";
            // An empty user key makes GetCurrentApiKey return the built-in default, as the status
            // text says.
            settings.UserApiKey = "";
            SaveSettings();
            UpdateStatus("API密钥已清空，已恢复为默认密钥", false);
        }

        // 快捷键相关方法
        private void ClearHotkey_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag names the hotkey type; tags with no matching label are ignored.
            if (sender is Button button && button.Tag is string hotkeyType)
            {
                var textBlock = GetHotkeyTextBlock(hotkeyType);
                if (textBlock != null)
                {
                    // Saved as empty: the label shows nothing now, but the next load restores this
                    // hotkey's default.
                    textBlock.Text = "";
                    SaveHotkeyFromTextBlock(textBlock);
                    // This final status message replaces the two written by
                    // SaveHotkeyFromTextBlock.
                    UpdateStatus($"{GetHotkeyDisplayName(hotkeyType)}快捷键已清除", false);
                }
            }
        }

        /// <summary>
        /// Turns a key event into text such as "Ctrl+Shift+C". It returns empty for a bare modifier
        /// press or when no modifier is held, and modifier prefixes always appear in the order
        /// Ctrl, Shift, Alt.
        /// </summary>
        internal static string GetKeyString(KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey; for Alt+F4
            // this yields F4, so the result is "Alt+F4".
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // The modifiers come from the live keyboard state, not from the event.
            ModifierKeys modifiers = Keyboard.Modifiers;
            
            // 排除单独的修饰键
            if (key == Key.LeftCtrl || key == Key.RightCtrl || 
                key == Key.LeftAlt || key == Key.RightAlt || 
                key == Key.LeftShift || key == Key.RightShift ||
                key == Key.LWin || key == Key.RWin)
            {
                return "";
            }
            
            // 必须至少包含一个修饰键
            if (modifiers == ModifierKeys.None)
            {
                return "";
            }
            
            // A held Windows key counts as a modifier for the check above but adds no prefix
            // below.
            string result = "";
            
            // 添加修饰键
            if (modifiers.HasFlag(ModifierKeys.Control))
                result += "Ctrl+";
            if (modifiers.HasFlag(ModifierKeys.Shift))
                result += "Shift+";
            if (modifiers.HasFlag(ModifierKeys.Alt))
                result += "Alt+";
            
            // 添加主键
            result += GetKeyDisplayName(key);
            
            return result;
        }

        /// <summary>
        /// Named keys map to fixed text; every other key uses its enum name, for example Key.A
        /// gives "A" and Key.D1 gives "D1".
        /// </summary>
        internal static string GetKeyDisplayName(Key key)
        {
            return key switch
            {
                Key.Delete => "Delete",
                Key.Enter => "Enter",
                Key.Space => "Space",
                Key.Tab => "Tab",
                Key.Escape => "Escape",
                Key.F1 => "F1",
                Key.F2 => "F2",
                Key.F3 => "F3",
                Key.F4 => "F4",
                Key.F5 => "F5",
                Key.F6 => "F6",
                Key.F7 => "F7",
                Key.F8 => "F8",
                Key.F9 => "F9",
                Key.F10 => "F10",
                Key.F11 => "F11",
                Key.F12 => "F12",
                _ => key.ToString()
            };
        }

        /// <summary>
        /// Maps a button Tag to its hotkey label; unknown tags give null.
        /// </summary>
        private TextBlock GetHotkeyTextBlock(string hotkeyType)
        {
            return hotkeyType switch
            {
                "ManualTranslate" => ManualTranslateHotkeyTextBox,
                "CopyResult" => CopyResultHotkeyTextBox,
                "AddToDictionary" => AddToDictionaryHotkeyTextBox,
                "ToggleTopMost" => ToggleTopMostHotkeyTextBox,
                "ClearAll" => ClearAllHotkeyTextBox,
                "ToggleWindow" => ToggleWindowHotkeyTextBox,
                "Screenshot" => ScreenshotHotkeyTextBox,
                _ => null
            };
        }

        /// <summary>
        /// Chinese display name used in status messages; unknown tags give an empty string.
        /// </summary>
        private string GetHotkeyDisplayName(string hotkeyType)
        {
            return hotkeyType switch
            {
                "ManualTranslate" => "手动翻译",
                "CopyResult" => "复制翻译结果",
                "AddToDictionary" => "添加到词库",
                "ToggleTopMost" => "切换窗口置顶",
                "ClearAll" => "清空所有内容",
                "ToggleWindow" => "切换窗口显示",
                "Screenshot" => "截图功能",
                _ => ""
            };
        }

        public string GetCurrentApiKey()
        {
            // A null, empty or whitespace user key falls back to the constant default key.
            return string.IsNullOrWhiteSpace(settings.UserApiKey) ? DEFAULT_DEEPSEEK_KEY : settings.UserApiKey;
        }

        /// <summary>
        /// Reapplies the stored opacity to the owner whenever this window closes, whichever button
        /// or path closed it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // 恢复主窗口的透明度
            if (Owner != null && settings != null)
            {
                Owner.Opacity = settings.WindowOpacity;
            }
            base.OnClosed(e);
        }

        // 语言切换事件处理
        private void LanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only on ComboBoxItem selections; the item's Tag gives the language code,
            // defaulting to zh-CN. When the code already equals the stored language nothing
            // happens, so restoring the index during initialization reloads no resources if the
            // tags match.
            if (LanguageComboBox.SelectedItem is ComboBoxItem item && settings != null)
            {
                string lang = item.Tag?.ToString() ?? "zh-CN";
                if (settings.Language != lang)
                {
                    settings.Language = lang;
                    // The language is saved before the resource swap, so it stays stored even if
                    // the swap below fails.
                    SaveSettings();
                    try
                    {
                        // 切换全局资源字典
                        string dictFile = lang == "en-US" ? "Strings.en-US.xaml" : "Strings.zh-CN.xaml";
                        // Any failure to load this dictionary file is caught below and only
                        // reported in the status line.
                        var newDict = new ResourceDictionary() { Source = new Uri(dictFile, UriKind.Relative) };
                        // 移除旧的语言资源
                        var oldDict = Application.Current.Resources.MergedDictionaries.FirstOrDefault(d => d.Source != null && (d.Source.OriginalString.Contains("Strings.zh-CN.xaml") || d.Source.OriginalString.Contains("Strings.en-US.xaml")));
                        // Removes the first matching language dictionary and then appends the new
                        // one. DynamicResource lookups pick up the new strings, while text
                        // assigned in code, such as the delay and opacity labels, keeps its old
                        // language until it is rewritten.
                        if (oldDict != null)
                            Application.Current.Resources.MergedDictionaries.Remove(oldDict);
                        Application.Current.Resources.MergedDictionaries.Add(newDict);
                        
                        // 更新当前窗口标题
                        this.Title = Application.Current.Resources["SettingsTitle"]?.ToString() ?? "首选项设置 v1.2";
                        
                        // 同步刷新主界面托盘菜单
                        if (Owner is MainWindow main)
                        {
                            // The owner rebuilds its tray menu so the menu uses the new strings.
                            main.UpdateTrayMenu();
                        }
                        
                        UpdateStatus((Application.Current.Resources["StatusLanguageChanged"]?.ToString() ?? "界面语言已切换，部分界面需重启生效"), false);
                    }
                    catch (Exception ex)
                    {
                        UpdateStatus("切换语言资源失败：" + ex.Message, true);
                    }
                }
            }
        }
    }
}
