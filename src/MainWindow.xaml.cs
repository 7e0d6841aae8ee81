/*
 * Runs the main window of a tray-resident translator: text reaches it by typing, clipboard changes
 * or selected text, and each piece goes through the same path in TranslateText. That path detects
 * the text's language, resolves an automatic target, skips work when source and target already
 * agree, then tries the local dictionary before calling the remote translator. Settings are read
 * from a JSON file at construction and again after the settings dialog closes, and they drive the
 * clipboard monitor, word-selection watcher, global hotkeys and screenshot entries. Those services
 * are created in OnSourceInitialized once the window handle exists, and the tray menu is rebuilt
 * whenever one of them is switched. Closing or minimizing hides the window to the tray, while the
 * tray's exit entry shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using TelteNia;
using Application = System.Windows.Application;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace TelteNia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Remote translation engine, created once in the constructor; TranslateText reaches it
        /// only after the same-language check and the dictionary lookup have both failed to produce
        /// a result.
        /// </summary>
        private readonly DeepSeekTranslator translator;
        /// <summary>
        /// Local dictionary consulted before every remote call and filled by auto-add and Ctrl+D;
        /// the same instance is passed to the dictionary window and exposed through the
        /// DictionaryManager property, so all of them see the same entries.
        /// </summary>
        private readonly DictionaryManager dictionaryManager;
        /// <summary>
        /// Looked up in the window resources by InitializeUI; if that lookup yields no Storyboard
        /// it stays null and ShowLoading only toggles the panel's visibility.
        /// </summary>
        private Storyboard loadingAnimation;
        /// <summary>
        /// Created in InitializeSystemTray; while the window is hidden, errors and confirmations
        /// are shown as balloon tips on this icon, which is why every use goes through a
        /// null-conditional call.
        /// </summary>
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Like the clipboard monitor and word-selection watcher below, this is created in
        /// OnSourceInitialized and is therefore still null while the constructor runs.
        /// </summary>
        private GlobalHotkeyManager globalHotkeyManager;
        private ClipboardMonitor clipboardMonitor;
        private WordSelectionTranslator wordSelectionTranslator;
        /// <summary>
        /// Debounce timer for typing: every text change restarts it, so a translation starts only
        /// after 1.5 s without further edits.
        /// </summary>
        private DispatcherTimer autoTranslateTimer;
        /// <summary>
        /// Holds just the most recent status-reset timer so that UpdateStatus can stop it before
        /// starting a new one.
        /// </summary>
        private DispatcherTimer statusTimer;
        /// <summary>
        /// Mirrors the window's Topmost value so the pin button's icon and tooltip can be chosen
        /// from it; ToggleTopMost flips it and ApplySettings sets it when AlwaysOnTop is on.
        /// </summary>
        private bool isTopMost = false;
        /// <summary>
        /// Replaced as a whole on every LoadSettings call; the tray toggles change single fields on
        /// it and then save it back through Settings.SaveSettings.
        /// </summary>
        private Settings appSettings;
        /// <summary>
        /// A relative path, so the log file is created in the process's current working directory.
        /// </summary>
        private static string logPath = "TelteNia_debug.log"; // 统一日志路径

        /// <summary>
        /// The order of the steps matters: InitializeComponent must run before anything touches
        /// named controls, and LoadSettings must run before any later step reads appSettings or
        /// looks up localized strings in the application resources. The event handlers are attached
        /// last. Any exception is logged with its stack trace and rethrown, so the window is not
        /// created half-built.
        /// </summary>
        public MainWindow()
        {
            LogMessage("MainWindow构造函数开始");
            
            try
            {
                LogMessage("开始InitializeComponent");
                InitializeComponent();
                LogMessage("InitializeComponent完成");

                LogMessage("开始加载设置");
                // LoadSettings also merges the language resource dictionary, so the resource
                // lookups made later in InitializeSystemTray and ApplySettings find localized
                // text.
                LoadSettings();
                LogMessage("设置加载完成");

                LogMessage("开始初始化翻译器和词库管理器");
                translator = new DeepSeekTranslator();
                dictionaryManager = new DictionaryManager();
                LogMessage("翻译器和词库管理器初始化完成");

                LogMessage("开始初始化自动翻译定时器");
                // The timer must exist before the source text box raises TextChanged, because that
                // handler calls Stop and Start on it.
                InitializeAutoTranslateTimer();
                LogMessage("自动翻译定时器初始化完成");

                LogMessage("开始初始化UI");
                InitializeUI();
                LogMessage("UI初始化完成");

                LogMessage("开始初始化系统托盘");
                InitializeSystemTray();
                LogMessage("系统托盘初始化完成");

                LogMessage("开始应用设置");
                // At this point clipboardMonitor and wordSelectionTranslator are still null, so
                // the start requests inside ApplySettings do nothing here; OnSourceInitialized
                // starts both services according to the same settings.
                ApplySettings();
                LogMessage("设置应用完成");

                // 添加键盘事件处理
                MouseDown += MainWindow_MouseDown;
                // PreviewKeyDown tunnels from the window down, so these shortcuts are seen before
                // the focused text box handles the key, and setting Handled keeps the box from
                // also acting on it.
                PreviewKeyDown += MainWindow_KeyDown;
                StateChanged += MainWindow_StateChanged;
                // Closing is routed to a handler that cancels the close and hides the window to
                // the tray.
                Closing += MainWindow_Closing;
                
                LogMessage("MainWindow构造函数完成");
            }
            catch (Exception ex)
            {
                LogMessage($"MainWindow构造函数异常: {ex.Message}");
                LogMessage($"MainWindow构造函数异常堆栈: {ex.StackTrace}");
                // Rethrowing after logging lets the failure surface to whatever creates the window
                // instead of leaving a window with missing parts.
                throw;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            LogMessage("OnSourceInitialized被调用");
            base.OnSourceInitialized(e);
            
            try
            {
                // 延迟到窗口完全加载后再注册全局快捷键
                globalHotkeyManager = new GlobalHotkeyManager(this);
                RegisterGlobalHotkeys();
                LogMessage("全局快捷键管理器初始化完成");
            }
            catch (Exception ex)
            {
                LogMessage($"全局快捷键管理器初始化失败: {ex.Message}");
            }
            
            // 初始化剪切板监听器
            try
            {
                clipboardMonitor = new ClipboardMonitor(this);
                // The handler is subscribed before monitoring starts, so no change that arrives
                // right after the start is missed.
                clipboardMonitor.ClipboardTextChanged += OnClipboardTextChanged;
                if (appSettings.ClipboardMonitoring)
                {
                    StartClipboardMonitoring();
                }
                LogMessage("剪切板监听器初始化完成");
            }
            catch (Exception ex)
            {
                LogMessage($"剪切板监听器初始化失败: {ex.Message}");
            }
            
            // 初始化划词翻译器
            try
            {
                // Constructed without the window; its TextSelected event delivers the selected
                // string to OnWordSelectionTextChanged.
                wordSelectionTranslator = new WordSelectionTranslator();
                wordSelectionTranslator.TextSelected += OnWordSelectionTextChanged;
                if (appSettings.WordSelectionTranslation)
                {
                    StartWordSelectionTranslation();
                }
                LogMessage("划词翻译器初始化完成");
            }
            catch (Exception ex)
            {
                LogMessage($"划词翻译器初始化失败: {ex.Message}");
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            LogMessage("OnContentRendered被调用");
            base.OnContentRendered(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            LogMessage("OnActivated被调用");
            base.OnActivated(e);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            LogMessage("OnDeactivated被调用");
            base.OnDeactivated(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            LogMessage("OnClosed被调用");
            // The tray icon and the three services are released here; each call is
            // null-conditional because any of them may have failed to initialize.
            notifyIcon?.Dispose();
            globalHotkeyManager?.Dispose();
            clipboardMonitor?.Dispose();
            wordSelectionTranslator?.Dispose();
            base.OnClosed(e);
        }

        private void InitializeUI()
        {
            LogMessage("InitializeUI开始");
            try
            {
                // Both calls read the text boxes, so the placeholders and the character count
                // match any text the XAML already set.
                UpdatePlaceholders();
                UpdateCharCount();
                
                // 从资源获取加载动画
                loadingAnimation = Resources["LoadingAnimation"] as Storyboard;
                
                // 设置焦点到源文本框
                SourceTextBox.Focus();
                LogMessage("InitializeUI完成");
            }
            catch (Exception ex)
            {
                LogMessage($"InitializeUI异常: {ex.Message}");
                throw;
            }
        }

        private void InitializeSystemTray()
        {
            LogMessage("InitializeSystemTray开始");
            try
            {
                // Builds a 16×16 icon by drawing on a bitmap: a filled ellipse with three white
                // strokes on top. The icon handle is taken from the bitmap before the bitmap's
                // using scope ends.
                notifyIcon = new NotifyIcon();
                
                // 创建一个更好的系统托盘图标
                using var bitmap = new Bitmap(16, 16);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.Transparent);
                    using (var brush = new SolidBrush(System.Drawing.Color.FromArgb(76, 175, 80)))
                    {
                        graphics.FillEllipse(brush, 1, 1, 14, 14);
                        // 添加一个简单的翻译符号（箭头）
                        using (var pen = new System.Drawing.Pen(System.Drawing.Color.White, 2))
                        {
                            graphics.DrawLine(pen, 5, 8, 8, 8);
                            graphics.DrawLine(pen, 8, 5, 11, 8);
                            graphics.DrawLine(pen, 8, 11, 11, 8);
                        }
                    }
                }
                // GetHicon creates a separate native icon handle from the bitmap's pixels, so the
                // icon keeps working after the bitmap itself is disposed.
                notifyIcon.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                // The tooltip comes from the merged language resources loaded earlier, with a
                // built-in fallback if the key is missing.
                notifyIcon.Text = Application.Current.Resources["TrayAppName"]?.ToString() ?? "艾伦翻译助手";
                notifyIcon.Visible = true;
                LogMessage("托盘图标创建完成");

                // 双击托盘图标显示窗口
                notifyIcon.DoubleClick += (s, e) => 
                {
                    LogMessage("托盘图标被双击");
                    ShowWindow();
                };

                // 创建右键菜单
                UpdateTrayMenu();
                LogMessage("托盘菜单创建完成");
            }
            catch (Exception ex)
            {
                LogMessage($"InitializeSystemTray异常: {ex.Message}");
                // The exception is rethrown to the constructor, which logs it again and fails
                // window creation.
                throw;
            }
        }

        public void UpdateTrayMenu()
        {
            // The whole menu is rebuilt on each call so that the check marks and the optional
            // screenshot entry follow the current settings. Start/Stop of the services and the
            // settings toggles all call this; before the tray icon exists the call does nothing.
            if (notifyIcon != null)
            {
                var contextMenu = new ContextMenuStrip();
                
                contextMenu.Items.Add($"📱 {Application.Current.Resources["ShowWindow"]?.ToString() ?? "显示窗口"}", null, 
                    (s, e) => ShowWindow());
                contextMenu.Items.Add("-");
                
                // 剪切板监测开关
                var clipboardMonitorItem = new ToolStripMenuItem("📋 剪切板监听");
                clipboardMonitorItem.CheckOnClick = true;
                // Checked is set before CheckedChanged is subscribed, so filling in the current
                // state does not fire the toggle. A click flips Checked through CheckOnClick, the
                // handler flips the setting, and the Start/Stop call inside the toggle rebuilds
                // this menu with the new state.
                clipboardMonitorItem.Checked = appSettings.ClipboardMonitoring;
                clipboardMonitorItem.CheckedChanged += (s, e) => ToggleClipboardMonitoring();
                contextMenu.Items.Add(clipboardMonitorItem);
                
                // 划词翻译开关
                var wordSelectionItem = new ToolStripMenuItem("🖱️ 划词翻译");
                wordSelectionItem.CheckOnClick = true;
                wordSelectionItem.Checked = appSettings.WordSelectionTranslation;
                wordSelectionItem.CheckedChanged += (s, e) => ToggleWordSelectionTranslation();
                contextMenu.Items.Add(wordSelectionItem);
                
                // 截图功能开关
                var screenshotItem = new ToolStripMenuItem("📸 截图功能");
                screenshotItem.CheckOnClick = true;
                // The screenshot toggle changes both the hotkey registration and whether the
                // full-screenshot entry below is present, so ToggleScreenshotFunction rebuilds
                // this menu after it runs.
                screenshotItem.Checked = appSettings.ScreenshotEnabled;
                screenshotItem.CheckedChanged += (s, e) => ToggleScreenshotFunction();
                contextMenu.Items.Add(screenshotItem);
                
                // 禁用热键开关
                var disableHotkeysItem = new ToolStripMenuItem("🚫 禁用热键");
                disableHotkeysItem.CheckOnClick = true;
                disableHotkeysItem.Checked = appSettings.DisableHotkeys;
                disableHotkeysItem.CheckedChanged += (s, e) => ToggleDisableHotkeys();
                contextMenu.Items.Add(disableHotkeysItem);
                
                contextMenu.Items.Add("-");
                
                // 截图功能项 - 只在功能启用时显示
                if (appSettings.ScreenshotEnabled)
                {
                    // Present only while screenshots are enabled; TakeFullScreenshot also checks
                    // the setting, which covers a menu that was built before the setting changed.
                    contextMenu.Items.Add("📷 全屏截图", null, (s, e) => TakeFullScreenshot());
                    contextMenu.Items.Add("-");
                }
                
                contextMenu.Items.Add($"📚 {Application.Current.Resources["DictionaryManagement"]?.ToString() ?? "词库管理"}", null, 
                    (s, e) => OpenDictionaryManager());
                contextMenu.Items.Add($"📊 {Application.Current.Resources["DictionaryStatistics"]?.ToString() ?? "词库统计"}", null,
                    (s, e) => ShowDictionaryStatistics());
                contextMenu.Items.Add("-");
                
                contextMenu.Items.Add($"⚙️ {Application.Current.Resources["Preferences"]?.ToString() ?? "首选项设置"}", null, 
                    (s, e) => OpenSettings());
                contextMenu.Items.Add($"🌐 {Application.Current.Resources["VisitWebsite"]?.ToString() ?? "访问官网"}", null, 
                    (s, e) => OpenWebsite());
                contextMenu.Items.Add($"ℹ️ {Application.Current.Resources["AboutSoftware"]?.ToString() ?? "关于软件"}", null,
                    (s, e) => ShowAbout());
                contextMenu.Items.Add("-");
                
                contextMenu.Items.Add($"❌ {Application.Current.Resources["ExitProgram"]?.ToString() ?? "退出程序"}", null, 
                    (s, e) => ExitApplication());

                // The new menu is attached before the old one is released, so the icon is never
                // left without a menu.
                var oldMenu = notifyIcon.ContextMenuStrip;
                notifyIcon.ContextMenuStrip = contextMenu;
                // The old menu may be the one whose item is being clicked, so it is disposed once
                // that click has been handled.
                if (oldMenu != null)
                {
                    Dispatcher.BeginInvoke(new Action(oldMenu.Dispose));
                }
            }
        }

        /// <summary>
        /// Minimizing is turned into hiding to the tray: the window is hidden and removed from the
        /// taskbar, and the word-selection watcher is stopped. ShowWindow starts the watcher again
        /// when the setting asks for it.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            LogMessage($"窗口状态改变: {WindowState}");
            if (WindowState == WindowState.Minimized)
            {
                LogMessage("窗口被最小化，准备隐藏到托盘");
                
                // 窗口最小化时停止划词翻译以提高性能
                if (IsWordSelectionTranslationEnabled)
                {
                    StopWordSelectionTranslation();
                    LogMessage("窗口隐藏，停止划词翻译");
                }
                
                Hide();
                ShowInTaskbar = false;
                LogMessage("窗口已隐藏到托盘");
            }
        }

        /// <summary>
        /// Show must come before restoring WindowState, because a hidden-to-tray window may also
        /// still be minimized. Activate and Focus bring it to the front for keyboard input. The
        /// word-selection watcher is restarted only when the setting wants it and it is not already
        /// running, so repeated calls do not start it twice.
        /// </summary>
        private void ShowWindow()
        {
            LogMessage("ShowWindow被调用");
            Show();
            WindowState = WindowState.Normal;
            ShowInTaskbar = true;
            Activate();
            Focus();
            
            // 窗口显示时恢复划词翻译（如果设置中启用了的话）
            if (appSettings.WordSelectionTranslation && !IsWordSelectionTranslationEnabled)
            {
                StartWordSelectionTranslation();
                LogMessage("窗口显示，启动划词翻译");
            }
            
            LogMessage("窗口已显示并激活");
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LogMessage("MainWindow_Closing被调用");
            
            // 仅隐藏到托盘，不退出程序
            if (IsWordSelectionTranslationEnabled)
            {
                StopWordSelectionTranslation();
                LogMessage("窗口关闭，停止划词翻译");
            }
            
            // Cancelling keeps the window object and every service it owns alive, so the window
            // can be shown again from the tray.
            e.Cancel = true; // 取消关闭操作
            Hide(); // 隐藏窗口
            ShowInTaskbar = false;
            LogMessage("窗口关闭被取消，已隐藏到托盘");
            
            // 异步显示托盘提示
            var title = Application.Current.Resources["TrayAppName"]?.ToString() ?? "艾伦翻译助手";
            var message = Application.Current.Resources["TrayMinimizedMessage"]?.ToString() ?? "程序已最小化到系统托盘，右键托盘图标可退出程序";
            // The 2000 passed here is the balloon timeout in milliseconds; the same text is used
            // when the custom close button hides the window.
            notifyIcon?.ShowBalloonTip(2000, title, message, ToolTipIcon.Info);
        }

        private void ExitApplication()
        {
            LogMessage("ExitApplication被调用");
            // The tray icon is disposed before Shutdown so it is removed from the notification
            // area right away.
            notifyIcon?.Dispose();
            Application.Current.Shutdown();
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the check limits dragging to
            // left-button presses anywhere on the window surface.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Keyboard.Modifiers is compared for equality, so extra modifiers prevent a match:
        /// Ctrl+Shift+Enter does not trigger translation, and Ctrl+C alone falls through to the
        /// text box's own copy. When DisableHotkeys is on, none of these window shortcuts run.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // 如果热键被禁用，不处理任何快捷键
            if (appSettings.DisableHotkeys) return;
            
            if (e.Key == Key.Enter && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // TranslateText is not awaited here; it catches its own exceptions and reports
                // them in the result box and the status bar.
                TranslateText();
                e.Handled = true;
            }
            else if (e.Key == Key.C && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                CopyResult();
                e.Handled = true;
            }
            else if (e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl+Delete：清空内容
                ClearAll();
                e.Handled = true;
            }
            else if (e.Key == Key.T && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl+T：切换置顶状态
                ToggleTopMost();
                e.Handled = true;
            }
            else if (e.Key == Key.D && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl+D：添加当前翻译到词库
                AddCurrentTranslationToDictionary();
                e.Handled = true;
            }
            else if (e.Key == Key.Home && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl+Home：隐藏/显示窗口
                ToggleWindowVisibility();
                e.Handled = true;
            }
        }

        private void SourceTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Unlike the window-level handler, this one does not check DisableHotkeys, so
            // Ctrl+Enter can still reach TranslateText through it.
            if (e.Key == Key.Enter && Keyboard.Modifiers == ModifierKeys.Control)
            {
                TranslateText();
                e.Handled = true;
            }
        }

        private void TopMostButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleTopMost();
        }

        private void ToggleTopMost()
        {
            // The flag and Topmost change together, and the button's icon, tooltip and status text
            // are chosen from the new value.
            isTopMost = !isTopMost;
            Topmost = isTopMost;
            TopMostButton.Content = isTopMost ? "📍" : "📌";
            TopMostButton.ToolTip = isTopMost ? 
                (Application.Current.Resources["TooltipUnpin"]?.ToString() ?? "取消置顶") : 
                (Application.Current.Resources["TooltipPin"]?.ToString() ?? "窗口置顶");
            
            string status = isTopMost ? 
                (Application.Current.Resources["StatusWindowPinned"]?.ToString() ?? "窗口已置顶") : 
                (Application.Current.Resources["StatusWindowUnpinned"]?.ToString() ?? "取消置顶");
            UpdateStatus(status);
        }

        private void ToggleWindowVisibility()
        {
            // Hidden-to-tray windows report IsVisible as false, so the check covers both hidden
            // and minimized windows. The global toggle hotkey and Ctrl+Home both use this method.
            if (WindowState == WindowState.Minimized || !IsVisible)
            {
                ShowWindow();
                UpdateStatus("窗口已显示");
            }
            else
            {
                // 窗口隐藏时停止划词翻译以提高性能
                if (IsWordSelectionTranslationEnabled)
                {
                    StopWordSelectionTranslation();
                    LogMessage("切换隐藏窗口，停止划词翻译");
                }
                
                Hide();
                ShowInTaskbar = false;
                UpdateStatus("窗口已隐藏到托盘");
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            // 隐藏到托盘而不是最小化
            if (IsWordSelectionTranslationEnabled)
            {
                StopWordSelectionTranslation();
                LogMessage("最小化窗口，停止划词翻译");
            }
            
            Hide();
            ShowInTaskbar = false;
            
            UpdateStatus(Application.Current.Resources["StatusMinimizedToTray"]?.ToString() ?? "程序已最小化到系统托盘");
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // 隐藏到托盘而不是关闭
            if (IsWordSelectionTranslationEnabled)
            {
                StopWordSelectionTranslation();
                LogMessage("关闭窗口，停止划词翻译");
            }
            
            Hide();
            ShowInTaskbar = false;
            
            // 异步显示托盘提示
            var title = Application.Current.Resources["TrayAppName"]?.ToString() ?? "艾伦翻译助手";
            var message = Application.Current.Resources["TrayMinimizedMessage"]?.ToString() ?? "程序已最小化到系统托盘，右键托盘图标可退出程序";
            notifyIcon?.ShowBalloonTip(2000, title, message, ToolTipIcon.Info);
        }

        private void InitializeAutoTranslateTimer()
        {
            // A DispatcherTimer raises Tick on the UI thread, so the handler can read the text box
            // directly.
            autoTranslateTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1.5) // 增加到1.5秒延迟，防止误触发
            };
            autoTranslateTimer.Tick += AutoTranslateTimer_Tick;
        }

        private async void AutoTranslateTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause in typing; it only starts again
            // on the next text change.
            autoTranslateTimer.Stop();
            
            // 只有当源文本不为空时才进行翻译
            if (!string.IsNullOrWhiteSpace(SourceTextBox.Text))
            {
                await TranslateText();
            }
        }

        /// <summary>
        /// Runs on every edit. Typing "abc" quickly restarts the timer three times, and one
        /// translation begins 1.5 s after the "c". Emptying the box stops the timer and clears the
        /// result at once, with no translation.
        /// </summary>
        private void SourceTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateCharCount();
            UpdatePlaceholders();
            
            // 停止之前的计时器
            autoTranslateTimer.Stop();
            
            if (!string.IsNullOrWhiteSpace(SourceTextBox.Text))
            {
                // 开始新的翻译计时器
                autoTranslateTimer.Start();
            }
            else
            {
                // 清空结果
                ResultTextBox.Text = "";
                UpdatePlaceholders();
            }
        }

        /// <summary>
        /// The pipeline is: empty check, language detection, resolution of an automatic target,
        /// same-language short cut, dictionary lookup, and only then the remote call. Each
        /// successful branch writes the result box, reports the result to a running clipboard
        /// monitor, and sets the status line and the API indicator. Early returns still pass
        /// through the finally block, so the loading panel is always hidden afterwards.
        /// </summary>
        private async Task TranslateText()
        {
            // Also reached through Ctrl+Enter with an empty box, in which case any stale result is
            // cleared as well.
            if (string.IsNullOrWhiteSpace(SourceTextBox.Text))
            {
                ResultTextBox.Text = "";
                UpdatePlaceholders();
                return;
            }

            try
            {
                // The source language stays as selected, possibly "自动检测", and is passed unchanged
                // to the dictionary and the translator; only the target is resolved from the
                // detected language.
                string sourceLanguage = GetSelectedLanguage(SourceLanguageComboBox);
                string targetLanguage = GetSelectedLanguage(TargetLanguageComboBox);
                
                // 智能语言检测：优先检测实际文本语言
                string detectedLanguage = DetectLanguage(SourceTextBox.Text);
                
                // 计算实际应该使用的目标语言
                string actualTargetLanguage = GetSmartTargetLanguage(detectedLanguage, targetLanguage);
                
                // 检查文本语言是否与目标语言一致
                if (IsSameLanguage(detectedLanguage, actualTargetLanguage))
                {
                    ResultTextBox.Text = SourceTextBox.Text;
                    
                    // 如果剪切板监听器正在运行，通知它翻译结果（现在跳过的原文内容）
                    if (clipboardMonitor?.IsMonitoring == true)
                    {
                        clipboardMonitor.SetLastTranslationResult(SourceTextBox.Text);
                    }
                    
                    if (targetLanguage == "自动检测")
                    {
                        UpdateStatus($"智能检测：文本语言({detectedLanguage})与智能选择的目标语言({actualTargetLanguage})一致，无需翻译");
                    }
                    else
                    {
                        UpdateStatus($"文本语言({detectedLanguage})与目标语言({actualTargetLanguage})一致，无需翻译");
                    }
                    
                    ApiStatusText.Text = "无需翻译";
                    ApiStatusText.Foreground = System.Windows.Media.Brushes.LimeGreen;
                    UpdatePlaceholders();
                    // Returning from inside try still runs the finally block; ShowLoading(false)
                    // there only collapses a panel that was never shown on this path.
                    return;
                }
                
                // 使用智能计算的目标语言
                targetLanguage = actualTargetLanguage;
                
                // 首先检查词库
                var dictionaryResult = dictionaryManager.FindTranslation(SourceTextBox.Text, sourceLanguage, targetLanguage);
                // A null or empty string means the dictionary has no entry, so the remote call
                // below is skipped only on a real hit.
                if (!string.IsNullOrEmpty(dictionaryResult))
                {
                    ResultTextBox.Text = dictionaryResult;
                    
                    // 如果剪切板监听器正在运行，通知它翻译结果
                    if (clipboardMonitor?.IsMonitoring == true)
                    {
                        clipboardMonitor.SetLastTranslationResult(dictionaryResult);
                    }
                    
                    var statusMsg = Application.Current.Resources["StatusDictionaryMatch"]?.ToString() ?? "词库翻译";
                    UpdateStatus($"{statusMsg} ({sourceLanguage} → {targetLanguage}) ⭐");
                    ApiStatusText.Text = Application.Current.Resources["ApiStatusDictionary"]?.ToString() ?? "词库: 匹配";
                    ApiStatusText.Foreground = System.Windows.Media.Brushes.Gold;
                    UpdatePlaceholders();
                    return;
                }

                // The loading panel and the "connecting" indicator appear only on the remote path,
                // because the earlier branches return without waiting on anything.
                ShowLoading(true);
                UpdateStatus(Application.Current.Resources["StatusAiTranslating"]?.ToString() ?? "正在AI翻译...");
                ApiStatusText.Text = Application.Current.Resources["ApiStatusConnecting"]?.ToString() ?? "API: 连接中";
                ApiStatusText.Foreground = System.Windows.Media.Brushes.Orange;

                // While this await is pending, the text box can change and another translation can
                // start. The result is written to the box as it stands when each call finishes,
                // so the text that was sent is kept for AddEntry below.
                var sourceText = SourceTextBox.Text;
                var result = await translator.TranslateAsync(sourceText, sourceLanguage, targetLanguage);
                // If another translation started during the await, whichever call finishes last
                // decides the box's content.
                ResultTextBox.Text = result;
                
                var completeMsg = Application.Current.Resources["StatusAiTranslationComplete"]?.ToString() ?? "AI翻译完成";
                UpdateStatus($"{completeMsg} ({sourceLanguage} → {targetLanguage})");
                ApiStatusText.Text = Application.Current.Resources["ApiStatusNormal"]?.ToString() ?? "API: 正常";
                ApiStatusText.Foreground = System.Windows.Media.Brushes.LimeGreen;
                
                // 如果剪切板监听器正在运行，通知它翻译结果
                if (clipboardMonitor?.IsMonitoring == true)
                {
                    clipboardMonitor.SetLastTranslationResult(result);
                }
                
                // 自动加入词库
                if (appSettings.AutoAddToDictionary && !string.IsNullOrWhiteSpace(result))
                {
                    // Failures while storing are only logged, so a dictionary problem never turns
                    // a successful translation into an error message.
                    try
                    {
                        // The entry is keyed on the text that was sent, even if the user typed
                        // during the await.
                        dictionaryManager.AddEntry(sourceText, result, sourceLanguage, targetLanguage);
                        LogMessage($"自动加入词库: {sourceText.Length} 个字符");
                    }
                    catch (Exception ex)
                    {
                        LogMessage($"自动加入词库失败: {ex.Message}");
                    }
                }
                
                UpdatePlaceholders();
            }
            catch (Exception ex)
            {
                // The keywords are checked in order and the first match wins: a message containing
                // both "网络" and "超时" gets the network text. Any other message gets the generic
                // failure text.
                var errorMessage = ex.Message.Contains("网络") ? 
                    (Application.Current.Resources["StatusNetworkError"]?.ToString() ?? "网络连接失败，请检查网络设置") :
                    ex.Message.Contains("API") ? 
                    (Application.Current.Resources["StatusApiError"]?.ToString() ?? "翻译服务暂时不可用，请稍后重试") :
                    ex.Message.Contains("超时") ?
                    (Application.Current.Resources["StatusTimeoutError"]?.ToString() ?? "请求超时，请稍后重试") :
                    (Application.Current.Resources["StatusTranslationFailed"]?.ToString() ?? "翻译失败，请稍后重试");
                
                // The "❌" prefix is the marker that CopyResult, the language swap and Ctrl+D check
                // to avoid copying, swapping or storing the error text.
                ResultTextBox.Text = $"❌ {errorMessage}";
                UpdateStatus(Application.Current.Resources["StatusError"]?.ToString() ?? "翻译失败");
                ApiStatusText.Text = Application.Current.Resources["ApiStatusError"]?.ToString() ?? "API: 异常";
                ApiStatusText.Foreground = System.Windows.Media.Brushes.Red;
                UpdatePlaceholders();
            }
            finally
            {
                // Runs on every exit from the try, including the early returns and the catch path,
                // so the panel and the animation never stay on.
                ShowLoading(false);
            }
        }

        private string GetSelectedLanguage(System.Windows.Controls.ComboBox comboBox)
        {
            // With no selection, or an item without content, the key falls back to "自动" and
            // becomes "自动检测". The switch maps "西文" to "西班牙文" and passes any unlisted content
            // through unchanged, so a new combo entry works only if IsSameLanguage and the
            // translator know its text.
            var item = comboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
            var languageKey = item?.Content?.ToString() ?? "自动";
            
            return languageKey switch
            {
                "自动" => "自动检测",
                "中文" => "中文",
                "英文" => "英文",
                "日文" => "日文",
                "韩文" => "韩文",
                "法文" => "法文",
                "德文" => "德文",
                "俄文" => "俄文",
                "西文" => "西班牙文",
                _ => languageKey
            };
        }

        /// <summary>
        /// 根据检测到的源语言智能选择目标语言
        /// </summary>
        private string GetSmartTargetLanguage(string detectedSourceLanguage, string targetLanguage)
        {
            // 如果用户明确选择了目标语言，使用用户选择的
            if (targetLanguage != "自动检测")
                return targetLanguage;
            
            // 智能选择目标语言（与翻译引擎逻辑保持一致）
            return detectedSourceLanguage switch
            {
                "中文" => "英文",      // 中文时默认翻译成英文
                "English" => "中文",   // 英文时默认翻译成中文
                _ => "中文"           // 其他语言默认翻译成中文
            };
        }

        private void UpdateCharCount()
        {
            // The colour follows the count: 2001 or more characters are red, 1001 to 2000 orange,
            // and anything up to 1000 gray; 1500 characters, for example, shows orange.
            var count = SourceTextBox.Text.Length;
            CharCountText.Text = count.ToString();
            
            // 根据字符数量改变颜色
            if (count > 2000)
            {
                CharCountText.Foreground = System.Windows.Media.Brushes.Red;
            }
            else if (count > 1000)
            {
                CharCountText.Foreground = System.Windows.Media.Brushes.Orange;
            }
            else
            {
                CharCountText.Foreground = System.Windows.Media.Brushes.Gray;
            }
        }

        private void UpdatePlaceholders()
        {
            // Each placeholder is visible exactly while its box is empty, so every code path that
            // writes either box calls this method afterwards.
            SourcePlaceholder.Visibility = string.IsNullOrEmpty(SourceTextBox.Text) 
                ? Visibility.Visible : Visibility.Collapsed;
            ResultPlaceholder.Visibility = string.IsNullOrEmpty(ResultTextBox.Text) 
                ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowLoading(bool show)
        {
            LoadingPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            
            // Starting and stopping depend on the flag only when the storyboard was found; without
            // it only the panel's visibility changes.
            if (show && loadingAnimation != null)
            {
                loadingAnimation.Begin();
            }
            else if (loadingAnimation != null)
            {
                loadingAnimation.Stop();
            }
        }

        private void UpdateStatus(string message)
        {
            // Each call creates a new three-second timer. Example: message A at 0 s and message B
            // at 2 s; A's timer is stopped, and B is replaced by the ready text at 5 s instead of
            // 3 s.
            StatusText.Text = message;
            
            // 3秒后恢复状态；上一条状态的计时器作废，免得它提前恢复这一条
            statusTimer?.Stop();
            var timer = statusTimer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick += (s, e) => 
            {
                // The ready text is looked up when the timer fires, so it follows a language
                // change made in between.
                StatusText.Text = Application.Current.Resources["StatusReady"]?.ToString() ?? "就绪";
                timer.Stop();
            };
            timer.Start();
        }

        private void SwapLanguageButton_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 in both combo boxes is treated as the automatic entry, and an automatic side
            // cannot be swapped.
            if (SourceLanguageComboBox.SelectedIndex == 0 || TargetLanguageComboBox.SelectedIndex == 0)
            {
                UpdateStatus(Application.Current.Resources["StatusCannotSwapAuto"]?.ToString() ?? "源语言或目标语言为自动时无法交换");
                return;
            }

            // 交换语言
            var tempIndex = SourceLanguageComboBox.SelectedIndex;
            SourceLanguageComboBox.SelectedIndex = TargetLanguageComboBox.SelectedIndex;
            TargetLanguageComboBox.SelectedIndex = tempIndex;

            // 交换文本内容
            var tempText = SourceTextBox.Text;
            var resultText = ResultTextBox.Text;
            
            // The texts are swapped only when the result holds a real translation; with an empty
            // or error result only the languages change places.
            if (!string.IsNullOrEmpty(resultText) && !resultText.StartsWith("❌"))
            {
                SourceTextBox.Text = resultText;
                ResultTextBox.Text = tempText;
            }

            UpdateStatus(Application.Current.Resources["StatusLanguageSwapped"]?.ToString() ?? "已交换语言和文本");
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearAll();
        }

        private void ClearAll()
        {
            // Clearing the source box also stops the auto-translate timer through the text-change
            // handler, so no translation starts after the clear.
            SourceTextBox.Text = "";
            ResultTextBox.Text = "";
            UpdateCharCount();
            UpdatePlaceholders();
            UpdateStatus(Application.Current.Resources["StatusContentCleared"]?.ToString() ?? "已清空所有内容");
            SourceTextBox.Focus();
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            CopyResult();
        }

        private void CopyResult()
        {
            // Copying is refused for an empty result, an error result starting with "❌", or the
            // in-progress text.
            if (!string.IsNullOrEmpty(ResultTextBox.Text) && 
                !ResultTextBox.Text.StartsWith("❌") && 
                ResultTextBox.Text != "翻译中...")
            {
                try
                {
                    // 在复制翻译结果前，先通知剪切板监听器这是一个翻译结果，并暂停监听
                    // 这样可以避免程序自己复制的内容触发新的翻译
                    if (clipboardMonitor?.IsMonitoring == true)
                    {
                        clipboardMonitor.SetLastTranslationResult(ResultTextBox.Text);
                        // The 3.0 is the pause length in seconds, long enough to cover the
                        // program's own clipboard write that follows.
                        clipboardMonitor.PauseMonitoring(3.0); // 暂停3秒监听，防止循环触发
                        LogMessage("复制译文时暂停剪切板监听，避免循环翻译");
                    }
                    
                    // Clipboard.SetText throws when another process holds the clipboard, and the
                    // catch below turns that into a status message.
                    System.Windows.Clipboard.SetText(ResultTextBox.Text);
                    
                    // 动画反馈
                    var originalContent = CopyButton.Content;
                    CopyButton.Content = "✓";
                    CopyButton.Foreground = System.Windows.Media.Brushes.LimeGreen;
                    
                    // Each copy starts its own 1.5 s timer. A quick second copy captures "✓" as
                    // the original content; the first copy's timer restores the icon, so this
                    // one leaves the content alone.
                    var timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromSeconds(1.5);
                    timer.Tick += (s, args) => 
                    {
                        if (!Equals(originalContent, "✓"))
                        {
                            CopyButton.Content = originalContent;
                        }
                        CopyButton.Foreground = System.Windows.Media.Brushes.White;
                        timer.Stop();
                    };
                    timer.Start();
                    
                    UpdateStatus(Application.Current.Resources["StatusCopiedToClipboard"]?.ToString() ?? "翻译结果已复制到剪贴板");
                }
                catch
                {
                    UpdateStatus(Application.Current.Resources["StatusCopyFailed"]?.ToString() ?? "复制失败，请重试");
                }
            }
            else
            {
                UpdateStatus(Application.Current.Resources["StatusNoCopyContent"]?.ToString() ?? "没有可复制的翻译结果");
            }
        }

        private void AddCurrentTranslationToDictionary()
        {
            // Requires both boxes to be non-blank and the result not to be an error.
            if (!string.IsNullOrWhiteSpace(SourceTextBox.Text) && 
                !string.IsNullOrWhiteSpace(ResultTextBox.Text) && 
                !ResultTextBox.Text.StartsWith("❌"))
            {
                // These are the languages as selected, so an automatic target is stored as "自动检测";
                // the auto-add path in TranslateText stores the resolved target instead.
                string sourceLanguage = GetSelectedLanguage(SourceLanguageComboBox);
                string targetLanguage = GetSelectedLanguage(TargetLanguageComboBox);
                
                dictionaryManager.AddEntry(SourceTextBox.Text, ResultTextBox.Text, sourceLanguage, targetLanguage);
                UpdateStatus(Application.Current.Resources["StatusAddedToDictionary"]?.ToString() ?? "已添加到词库 (Ctrl+D)");
            }
            else
            {
                UpdateStatus(Application.Current.Resources["StatusNoValidTranslation"]?.ToString() ?? "没有有效的翻译结果可添加");
            }
        }

        private void OpenDictionaryManager()
        {
            try
            {
                var dictionaryWindow = new DictionaryManagerWindow(dictionaryManager);
                dictionaryWindow.Owner = this;
                // ShowDialog blocks until the dictionary window closes, and Owner keeps the dialog
                // on top of this window.
                dictionaryWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                var message = $"无法打开词库管理器: {ex.Message}";
                // Errors appear in the status bar and a message box when the window is visible,
                // and as a tray balloon otherwise, because a hidden window's status bar cannot be
                // seen.
                if (this.IsVisible)
                {
                    UpdateStatus(message);
                    CustomMessageBox.ShowError(message, "错误");
                }
                else
                {
                    // 如果主窗口隐藏，通过托盘通知显示错误
                    notifyIcon?.ShowBalloonTip(3000, "艾伦翻译助手", message, ToolTipIcon.Error);
                }
                System.Console.WriteLine($"词库管理器错误: {ex}");
            }
        }

        private void ShowDictionaryStatistics()
        {
            try
            {
                // The average is guarded against division by zero: 4 entries used 10 times show
                // 2.5, and an empty dictionary shows 0.0.
                var (totalEntries, totalUsage) = dictionaryManager.GetStatistics();
                
                // 总是显示托盘通知，无论主窗口是否可见
                var message = $"📚 词库统计信息\n\n" +
                              $"📖 词条总数: {totalEntries} 条\n" +
                              $"🔄 累计使用: {totalUsage} 次\n" +
                              $"💡 平均使用: {(totalEntries > 0 ? (double)totalUsage / totalEntries : 0):F1} 次/词";
                
                // The 5000-millisecond timeout gives the multi-line statistics text longer on
                // screen than the usual two-second notices.
                notifyIcon?.ShowBalloonTip(5000, "艾伦翻译助手", message, ToolTipIcon.Info);
                
                // 如果主窗口可见，也在状态栏显示
                if (this.IsVisible)
                    UpdateStatus($"词库: {totalEntries}条记录, 使用{totalUsage}次");
            }
            catch (Exception ex)
            {
                // 总是显示错误通知
                notifyIcon?.ShowBalloonTip(3000, "艾伦翻译助手", $"获取词库统计失败: {ex.Message}", ToolTipIcon.Error);
            }
        }

        private void RegisterGlobalHotkeys()
        {
            // This method only adds registrations, so callers that change settings call
            // UnregisterAll first; otherwise the same keys would be registered twice.
            if (globalHotkeyManager == null) return;
            
            // 如果热键被禁用，不注册任何全局热键
            if (appSettings.DisableHotkeys)
            {
                LogMessage("热键已禁用，跳过全局热键注册");
                return;
            }

            LogMessage($"开始注册全局快捷键，DisableHotkeys={appSettings.DisableHotkeys}，ScreenshotEnabled={appSettings.ScreenshotEnabled}");

            try
            {
                // 注册显示/隐藏窗口快捷键
                if (!string.IsNullOrEmpty(appSettings.ToggleWindowHotkey))
                {
                    // The toggle hotkey registers a method of this window as its callback; a
                    // failed registration is logged and does not stop the screenshot hotkey from
                    // being tried.
                    var result = globalHotkeyManager.RegisterHotkey(appSettings.ToggleWindowHotkey, ToggleWindowVisibility);
                    LogMessage($"注册全局快捷键 {appSettings.ToggleWindowHotkey}: {(result ? "成功" : "失败")}");
                }
                else
                {
                    LogMessage("ToggleWindowHotkey为空，跳过注册");
                }
                
                // 注册截图快捷键
                LogMessage($"准备注册截图快捷键，ScreenshotEnabled={appSettings.ScreenshotEnabled}，ScreenshotHotkey='{appSettings.ScreenshotHotkey}'");
                if (appSettings.ScreenshotEnabled && !string.IsNullOrEmpty(appSettings.ScreenshotHotkey))
                {
                    // The callback checks the setting again when the key fires, covering a press
                    // that arrives between a settings change and the next re-registration.
                    var screenshotResult = globalHotkeyManager.RegisterHotkey(appSettings.ScreenshotHotkey, () => 
                    {
                        if (appSettings.ScreenshotEnabled) // 再次检查功能是否启用
                        {
                            LogMessage("F1快捷键被触发，开始区域截图");
                            TakeRegionScreenshot(); // F1使用区域截图
                        }
                    });
                    LogMessage($"注册截图快捷键 {appSettings.ScreenshotHotkey}: {(screenshotResult ? "成功" : "失败")}");
                }
                else
                {
                    LogMessage($"跳过截图快捷键注册，ScreenshotEnabled={appSettings.ScreenshotEnabled}，ScreenshotHotkey='{appSettings.ScreenshotHotkey}'");
                }
            }
            catch (Exception ex)
            {
                LogMessage($"注册全局快捷键失败: {ex.Message}");
            }
        }

        private void OnClipboardTextChanged(object sender, string text)
        {
            try
            {
                // Only the length is logged, never the copied text itself. A null text would throw
                // here and be caught below.
                LogMessage($"剪切板内容变化: {text.Length} 个字符");
                
                // 仅在主窗口可见时处理剪切板内容
                if (this.IsVisible && this.WindowState != WindowState.Minimized)
                {
                    // 检测剪切板文本语言
                    string detectedLanguage = DetectLanguage(text);
                    // The target is resolved in the same way as in TranslateText, so this early
                    // skip agrees with the check TranslateText would make.
                    string targetLanguage = GetSelectedLanguage(TargetLanguageComboBox);
                    
                    // 计算实际应该使用的目标语言
                    string actualTargetLanguage = GetSmartTargetLanguage(detectedLanguage, targetLanguage);
                    
                    // 检查是否与目标语言一致
                    if (IsSameLanguage(detectedLanguage, actualTargetLanguage))
                    {
                        if (targetLanguage == "自动检测")
                        {
                            LogMessage($"智能检测：文本语言({detectedLanguage})与智能选择的目标语言({actualTargetLanguage})一致，跳过翻译");
                        }
                        else
                        {
                            LogMessage($"文本语言({detectedLanguage})与目标语言({actualTargetLanguage})一致，跳过翻译");
                        }
                        return; // 不需要翻译
                    }
                    
                    // 只在语言不同时更新UI并翻译
                    this.Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        try
                        {
                            // 更新源文本
                            SourceTextBox.Text = text;
                            // Setting the box's text and then awaiting TranslateText means the
                            // detection runs again there on the box's contents.
                            UpdateCharCount();
                            UpdatePlaceholders();
                            
                            // 自动翻译
                            await TranslateText();
                            LogMessage("剪切板内容自动翻译完成");
                        }
                        catch (Exception ex)
                        {
                            LogMessage($"剪切板内容翻译失败: {ex.Message}");
                        }
                    }));
                }
                else
                {
                    LogMessage("主窗口不可见，跳过剪切板翻译");
                }
            }
            catch (Exception ex)
            {
                LogMessage($"处理剪切板文本变化失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 启动剪切板监听
        /// </summary>
        public void StartClipboardMonitoring()
        {
            // Does nothing when the monitor was never created or is already running; the tray menu
            // is rebuilt only after a start was attempted, so its check mark follows the real
            // state.
            try
            {
                if (clipboardMonitor != null && !clipboardMonitor.IsMonitoring)
                {
                    var result = clipboardMonitor.StartMonitoring();
                    LogMessage($"启动剪切板监听: {(result ? "成功" : "失败")}");
                    
                    // 更新托盘菜单
                    UpdateTrayMenu();
                }
            }
            catch (Exception ex)
            {
                LogMessage($"启动剪切板监听失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 停止剪切板监听
        /// </summary>
        public void StopClipboardMonitoring()
        {
            // The mirror of the start method: it does nothing unless a monitor exists and is
            // running, and otherwise stops it and rebuilds the menu.
            try
            {
                if (clipboardMonitor != null && clipboardMonitor.IsMonitoring)
                {
                    var result = clipboardMonitor.StopMonitoring();
                    LogMessage($"停止剪切板监听: {(result ? "成功" : "失败")}");
                    
                    // 更新托盘菜单
                    UpdateTrayMenu();
                }
            }
            catch (Exception ex)
            {
                LogMessage($"停止剪切板监听失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 检查剪切板监听是否正在运行
        /// </summary>
        public bool IsClipboardMonitoring => clipboardMonitor?.IsMonitoring == true;

        /// <summary>
        /// 程序正在使用的词库
        /// </summary>
        public DictionaryManager DictionaryManager => dictionaryManager;

        private void OnWordSelectionTextChanged(string selectedText)
        {
            try
            {
                // 划词写回原剪切板内容，暂停监听，避免把它当作新复制的文字翻译
                clipboardMonitor?.PauseMonitoring(1.0);
                // A null selection would throw here and be logged by the outer catch, so nothing
                // is dispatched for it.
                LogMessage($"划词翻译检测到文本: {selectedText.Length} 个字符");
                
                // 检测选择文本语言
                string detectedLanguage = DetectLanguage(selectedText);
                string targetLanguage = GetSelectedLanguage(TargetLanguageComboBox);
                
                // 计算实际应该使用的目标语言
                string actualTargetLanguage = GetSmartTargetLanguage(detectedLanguage, targetLanguage);
                
                // 检查是否与目标语言一致
                if (IsSameLanguage(detectedLanguage, actualTargetLanguage))
                {
                    if (targetLanguage == "自动检测")
                    {
                        LogMessage($"智能检测：文本语言({detectedLanguage})与智能选择的目标语言({actualTargetLanguage})一致，跳过翻译");
                    }
                    else
                    {
                        LogMessage($"文本语言({detectedLanguage})与目标语言({actualTargetLanguage})一致，跳过翻译");
                    }
                    return; // 不需要翻译
                }
                
                // 只在语言不同时更新UI并翻译
                this.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    try
                    {
                        // 如果窗口没有显示，先显示主窗口
                        if (!this.IsVisible || this.WindowState == WindowState.Minimized)
                        {
                            // ShowWindow also restarts the word-selection watcher when the setting
                            // is on, so a selection can bring the window back even after it was
                            // hidden.
                            this.ShowWindow();
                            LogMessage("划词翻译：自动显示主窗口");
                        }
                        
                        // 更新源文本
                        SourceTextBox.Text = selectedText;
                        UpdateCharCount();
                        UpdatePlaceholders();
                        
                        // 自动翻译
                        await TranslateText();
                        LogMessage("划词翻译完成");
                    }
                    catch (Exception ex)
                    {
                        LogMessage($"划词翻译失败: {ex.Message}");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogMessage($"处理划词翻译文本失败: {ex.Message}");
            }
        }

        private void ToggleClipboardMonitoring()
        {
            try
            {
                // The setting is flipped first, the service is made to match it, and only then is
                // the setting saved; the Start/Stop call also rebuilds the tray menu.
                appSettings.ClipboardMonitoring = !appSettings.ClipboardMonitoring;
                
                if (appSettings.ClipboardMonitoring)
                {
                    StartClipboardMonitoring();
                    UpdateStatus("剪切板监听已开启");
                }
                else
                {
                    StopClipboardMonitoring();
                    UpdateStatus("剪切板监听已关闭");
                }
                
                // 保存设置
                Settings.SaveSettings(appSettings);
                LogMessage($"剪切板监听切换: {appSettings.ClipboardMonitoring}");
            }
            catch (Exception ex)
            {
                LogMessage($"切换剪切板监听失败: {ex.Message}");
                CustomMessageBox.ShowError("切换剪切板监听失败", $"切换剪切板监听时发生错误:\n{ex.Message}");
            }
        }

        /// <summary>
        /// 启动划词翻译
        /// </summary>
        public void StartWordSelectionTranslation()
        {
            try
            {
                // Checking IsEnabled first keeps repeated start requests, from ShowWindow,
                // ApplySettings and the menu, from starting the watcher twice.
                if (wordSelectionTranslator != null && !wordSelectionTranslator.IsEnabled)
                {
                    wordSelectionTranslator.StartMonitoring();
                    LogMessage("启动划词翻译: 成功");
                    
                    // 更新托盘菜单
                    UpdateTrayMenu();
                }
            }
            catch (Exception ex)
            {
                LogMessage($"启动划词翻译失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 停止划词翻译
        /// </summary>
        public void StopWordSelectionTranslation()
        {
            try
            {
                // Stopping only when enabled lets the hide paths call this freely, whether or not
                // the watcher is running.
                if (wordSelectionTranslator != null && wordSelectionTranslator.IsEnabled)
                {
                    wordSelectionTranslator.StopMonitoring();
                    LogMessage("停止划词翻译: 成功");
                    
                    // 更新托盘菜单
                    UpdateTrayMenu();
                }
            }
            catch (Exception ex)
            {
                LogMessage($"停止划词翻译失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 检查划词翻译是否正在运行
        /// </summary>
        public bool IsWordSelectionTranslationEnabled => wordSelectionTranslator?.IsEnabled == true;

        private void ToggleWordSelectionTranslation()
        {
            try
            {
                // Same order as the clipboard toggle: flip, start or stop, then save.
                appSettings.WordSelectionTranslation = !appSettings.WordSelectionTranslation;
                
                if (appSettings.WordSelectionTranslation)
                {
                    StartWordSelectionTranslation();
                    UpdateStatus("划词翻译已开启");
                }
                else
                {
                    StopWordSelectionTranslation();
                    UpdateStatus("划词翻译已关闭");
                }
                
                // 保存设置
                Settings.SaveSettings(appSettings);
                LogMessage($"划词翻译切换: {appSettings.WordSelectionTranslation}");
            }
            catch (Exception ex)
            {
                LogMessage($"切换划词翻译失败: {ex.Message}");
                CustomMessageBox.ShowError("切换划词翻译失败", $"切换划词翻译时发生错误:\n{ex.Message}");
            }
        }
        
        private void ToggleScreenshotFunction()
        {
            try
            {
                // The setting is saved first, then hotkeys are re-registered and the menu rebuilt,
                // so the screenshot hotkey and the full-screenshot entry both follow the new
                // value.
                appSettings.ScreenshotEnabled = !appSettings.ScreenshotEnabled;
                
                // 保存设置
                Settings.SaveSettings(appSettings);
                
                // 重新注册热键以反映新的截图功能状态
                globalHotkeyManager?.UnregisterAll();
                // UnregisterAll must come before this call because RegisterGlobalHotkeys only adds
                // registrations.
                RegisterGlobalHotkeys();
                
                // 更新托盘菜单以显示/隐藏截图选项
                UpdateTrayMenu();
                
                var status = appSettings.ScreenshotEnabled ? "截图功能已开启" : "截图功能已关闭";
                UpdateStatus(status);
                LogMessage($"截图功能切换: {appSettings.ScreenshotEnabled}");
                
                // 根据主窗口可见性选择显示方式
                if (this.IsVisible)
                {
                    UpdateStatus(status);
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(2000, "艾伦翻译助手", status, ToolTipIcon.Info);
                }
            }
            catch (Exception ex)
            {
                LogMessage($"切换截图功能失败: {ex.Message}");
                CustomMessageBox.ShowError("切换截图功能失败", $"切换截图功能时发生错误:\n{ex.Message}");
            }
        }
        
        private void ToggleDisableHotkeys()
        {
            try
            {
                // With DisableHotkeys on, RegisterGlobalHotkeys returns before registering
                // anything, so unregistering and registering again leaves no global hotkeys; the
                // window shortcuts stop through the check in MainWindow_KeyDown.
                appSettings.DisableHotkeys = !appSettings.DisableHotkeys;
                
                // 保存设置
                Settings.SaveSettings(appSettings);
                
                // 重新注册热键以反映禁用状态
                globalHotkeyManager?.UnregisterAll();
                RegisterGlobalHotkeys();
                
                // 更新托盘菜单
                UpdateTrayMenu();
                
                var status = appSettings.DisableHotkeys ? "所有热键已禁用" : "热键已启用";
                UpdateStatus(status);
                LogMessage($"热键禁用状态切换: {appSettings.DisableHotkeys}");
                
                // 根据主窗口可见性选择显示方式
                if (this.IsVisible)
                {
                    UpdateStatus(status);
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(2000, "艾伦翻译助手", status, ToolTipIcon.Info);
                }
            }
            catch (Exception ex)
            {
                LogMessage($"切换热键禁用状态失败: {ex.Message}");
                CustomMessageBox.ShowError("切换热键状态失败", $"切换热键状态时发生错误:\n{ex.Message}");
            }
        }

        private void TakeFullScreenshot()
        {
            try
            {
                // The guard covers a menu that was built before the feature was switched off.
                if (!appSettings.ScreenshotEnabled)
                {
                    UpdateStatus("请先在托盘菜单中启用截图功能");
                    return;
                }
                
                LogMessage("开始全屏截图操作");
                
                // 直接调用截图管理器，它会自己获取正确的窗口句柄
                ScreenshotManager.TakeFullScreenshotAndShow();
                
                // 根据主窗口可见性选择显示方式
                if (this.IsVisible)
                {
                    UpdateStatus("全屏截图已完成");
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(2000, "艾伦翻译助手", "全屏截图已完成", ToolTipIcon.Info);
                }
                
                LogMessage("全屏截图操作完成");
            }
            catch (Exception ex)
            {
                LogMessage($"全屏截图操作失败: {ex.Message}");
                var errorMessage = $"全屏截图失败: {ex.Message}";
                
                if (this.IsVisible)
                {
                    UpdateStatus(errorMessage);
                    CustomMessageBox.ShowError("全屏截图失败", errorMessage);
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(3000, "艾伦翻译助手", errorMessage, ToolTipIcon.Error);
                }
            }
        }

        private void TakeRegionScreenshot()
        {
            try
            {
                // Reached from the screenshot hotkey's callback, which already checked the
                // setting; this check also covers direct calls.
                if (!appSettings.ScreenshotEnabled)
                {
                    UpdateStatus("请先在托盘菜单中启用截图功能");
                    return;
                }
                
                LogMessage("开始区域截图操作");
                
                // 直接调用区域截图管理器，它会自己获取正确的窗口句柄
                ScreenshotManager.TakeRegionScreenshotAndShow();
                
                LogMessage("区域截图操作完成");
            }
            catch (Exception ex)
            {
                LogMessage($"区域截图操作失败: {ex.Message}");
                var errorMessage = $"区域截图失败: {ex.Message}";
                
                if (this.IsVisible)
                {
                    UpdateStatus(errorMessage);
                    CustomMessageBox.ShowError("区域截图失败", errorMessage);
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(3000, "艾伦翻译助手", errorMessage, ToolTipIcon.Error);
                }
            }
        }

        private void TakeScreenshot()
        {
            // Delegates to the full-screen capture, including its enabled check and its notices.
            TakeFullScreenshot(); // 默认调用全屏截图
        }

        private void LoadSettings()
        {
            LogMessage("LoadSettings开始");
            // Reads settings.json from a folder under the user's roaming application data. A
            // missing file gives the defaults, and JSON that deserializes to null also gives
            // defaults. Malformed JSON throws, and the catch falls back to defaults too, so
            // appSettings is never null after this method. The language resources are applied on
            // every path.
            try
            {
                // 从应用数据目录加载设置
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string settingsFolder = Path.Combine(appDataPath, "MibeTraTranslator");
                string settingsPath = Path.Combine(settingsFolder, "settings.json");
                LogMessage($"设置文件路径: {settingsPath}");
                
                if (File.Exists(settingsPath))
                {
                    string json = File.ReadAllText(settingsPath);
                    // Deserialize returns null when the file's content is the JSON literal null,
                    // which the null-coalescing turns into default settings.
                    appSettings = JsonSerializer.Deserialize<Settings>(json) ?? new Settings();
                    LogMessage("设置文件存在，已加载");
                }
                else
                {
                    appSettings = new Settings();
                    LogMessage("设置文件不存在，使用默认设置");
                }
                
                // 加载并应用语言设置
                InitializeLanguage();
                LogMessage($"设置内容: StartMinimized={appSettings.StartMinimized}, ShowTrayIcon={appSettings.ShowTrayIcon}, MinimizeToTray={appSettings.MinimizeToTray}, Language={appSettings.Language}");
            }
            catch (Exception ex)
            {
                LogMessage($"LoadSettings异常: {ex.Message}");
                appSettings = new Settings();
                InitializeLanguage();
            }
        }

        private void InitializeLanguage()
        {
            try
            {
                LogMessage($"开始初始化语言，当前设置: {appSettings.Language}");
                
                // 根据设置加载对应的语言资源
                string resourcePath = appSettings.Language == "en-US" ? "Strings.en-US.xaml" : "Strings.zh-CN.xaml";
                LogMessage($"准备加载语言资源: {resourcePath}");
                
                var languageResource = new ResourceDictionary
                {
                    Source = new Uri(resourcePath, UriKind.Relative)
                };
                
                // 先移除旧的语言资源
                var oldLanguageResource = Application.Current.Resources.MergedDictionaries
                    .FirstOrDefault(d => d.Source != null && 
                        (d.Source.OriginalString.Contains("Strings.zh-CN.xaml") || 
                         d.Source.OriginalString.Contains("Strings.en-US.xaml")));
                if (oldLanguageResource != null)
                {
                    LogMessage("移除旧的语言资源字典");
                    Application.Current.Resources.MergedDictionaries.Remove(oldLanguageResource);
                }
                
                Application.Current.Resources.MergedDictionaries.Add(languageResource);
                LogMessage($"语言初始化完成: {appSettings.Language}");
            }
            catch (Exception ex)
            {
                LogMessage($"语言初始化失败: {ex.Message}");
                // 如果加载失败，使用默认中文资源
                try
                {
                    // The fallback adds the Chinese dictionary so that the resource lookups
                    // elsewhere still find their keys.
                    var defaultResource = new ResourceDictionary
                    {
                        Source = new Uri("Strings.zh-CN.xaml", UriKind.Relative)
                    };
                    Application.Current.Resources.MergedDictionaries.Add(defaultResource);
                    LogMessage("已加载默认中文资源");
                }
                catch (Exception ex2)
                {
                    LogMessage($"加载默认语言资源也失败: {ex2.Message}");
                }
            }
        }

        private void ApplySettings()
        {
            LogMessage("ApplySettings开始");
            // Runs both at construction and after the settings dialog, so each service is started
            // or stopped only when the setting and the running state disagree, and repeated calls
            // do not start anything twice.
            try
            {
                // 应用启动时最小化
                if (appSettings.StartMinimized)
                {
                    LogMessage("设置要求启动时最小化");
                    // Minimizing from ApplySettings leaves the window's visibility to the
                    // StateChanged handler, which hides minimized windows to the tray.
                    WindowState = WindowState.Minimized;
                    ShowInTaskbar = false;
                }

                // 应用置顶设置
                if (appSettings.AlwaysOnTop)
                {
                    LogMessage("设置要求窗口置顶");
                    Topmost = true;
                    isTopMost = true;
                    TopMostButton.Content = "📍";
                    TopMostButton.ToolTip = Application.Current.Resources["TooltipUnpin"]?.ToString() ?? "取消置顶";
                }

                // 应用窗口透明度
                Opacity = appSettings.WindowOpacity;

                // 如果启用了剪切板监听，启动监听服务
                if (appSettings.ClipboardMonitoring && !IsClipboardMonitoring)
                {
                    // During construction clipboardMonitor is still null, so this start does
                    // nothing and OnSourceInitialized starts the monitor instead.
                    StartClipboardMonitoring();
                    LogMessage("根据设置启动剪切板监听");
                }
                else if (!appSettings.ClipboardMonitoring && IsClipboardMonitoring)
                {
                    StopClipboardMonitoring();
                    LogMessage("根据设置停止剪切板监听");
                }
                
                // 如果启用了划词翻译，启动划词翻译服务
                if (appSettings.WordSelectionTranslation && !IsWordSelectionTranslationEnabled)
                {
                    StartWordSelectionTranslation();
                    LogMessage("根据设置启动划词翻译");
                }
                else if (!appSettings.WordSelectionTranslation && IsWordSelectionTranslationEnabled)
                {
                    StopWordSelectionTranslation();
                    LogMessage("根据设置停止划词翻译");
                }
                
                LogMessage($"ApplySettings完成，透明度: {appSettings.WindowOpacity}");
            }
            catch (Exception ex)
            {
                LogMessage($"ApplySettings异常: {ex.Message}");
            }
        }

        private void OpenSettings()
        {
            try
            {
                // ShowDialog blocks until the settings window closes. The settings are then read
                // back from disk, so only what the dialog saved takes effect. Hotkeys are
                // re-registered after ApplySettings because RegisterGlobalHotkeys reads the
                // reloaded appSettings.
                var settingsWindow = new SettingsWindow();
                settingsWindow.Owner = this;
                
                settingsWindow.ShowDialog();
                
                // 应用程序设置
                LoadSettings();
                ApplySettings();
                
                // 重新注册全局快捷键
                globalHotkeyManager?.UnregisterAll();
                RegisterGlobalHotkeys();
                
                // 更新托盘菜单
                UpdateTrayMenu();
                
                // 只在主窗口可见时更新状态
                if (this.IsVisible)
                {
                    UpdateStatus("设置已应用");
                }
            }
            catch (Exception ex)
            {
                // 根据主窗口可见性选择显示方式
                if (this.IsVisible)
                {
                    UpdateStatus($"无法打开设置窗口: {ex.Message}");
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(3000, "艾伦翻译助手", $"无法打开设置窗口: {ex.Message}", ToolTipIcon.Error);
                }
            }
        }

        private void OpenWebsite()
        {
            try
            {
                var url = "https://www.translator-home.example";
                // UseShellExecute set to true lets the shell open the address with the default
                // browser; without it, starting a URL as a process fails on .NET Core.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
                
                // 根据主窗口可见性选择显示方式
                if (this.IsVisible)
                {
                    UpdateStatus("已打开官网");
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(2000, "艾伦翻译助手", "已在浏览器中打开官网", ToolTipIcon.Info);
                }
            }
            catch (Exception ex)
            {
                // 根据主窗口可见性选择显示方式
                if (this.IsVisible)
                {
                    UpdateStatus($"无法打开网站: {ex.Message}");
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(3000, "艾伦翻译助手", $"无法打开网站: {ex.Message}", ToolTipIcon.Error);
                }
            }
        }

        private void ShowAbout()
        {
            try
            {
                var aboutWindow = new AboutWindow();
                aboutWindow.Owner = this;
                // The version is shown only after the about window closes and only when the main
                // window is visible.
                aboutWindow.ShowDialog();
                
                // 只在主窗口可见时更新状态
                if (this.IsVisible)
                {
                    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    // Assembly version may be null, in which case a fixed fallback string is
                    // shown.
                    var versionString = version?.ToString() ?? "1.0.0.0";
                    UpdateStatus($"艾伦翻译助手 v{versionString}");
                }
            }
            catch (Exception ex)
            {
                var errorMessage = $"无法打开关于窗口: {ex.Message}";
                
                // 根据主窗口可见性选择显示方式
                if (this.IsVisible)
                {
                    UpdateStatus(errorMessage);
                }
                else
                {
                    notifyIcon?.ShowBalloonTip(3000, "艾伦翻译助手", errorMessage, ToolTipIcon.Error);
                }
            }
        }

        /// <summary>
        /// 简单的语言检测方法
        /// </summary>
        private string DetectLanguage(string text)
        {
            // Returns a native-language name such as "English" or "日本語", or "未知" when the text is
            // blank or no script reaches two letters. IsSameLanguage maps these names to the
            // combo-box names.
            if (string.IsNullOrWhiteSpace(text))
                return "未知";

            text = text.Trim();

            // 统计各种字符类型
            int chineseChars = 0;
            int englishChars = 0;
            int japaneseChars = 0;
            int koreanChars = 0;
            int arabicChars = 0;
            int russianChars = 0;
            int frenchChars = 0;
            int germanChars = 0;
            int spanishChars = 0;
            int italianChars = 0;

            // Each character adds to at most one counter, the first branch it matches. Whitespace,
            // punctuation and digits are skipped, and characters outside every listed range,
            // including anything stored as a surrogate pair, count toward nothing.
            foreach (char c in text)
            {
                // 跳过空格、标点等
                if (char.IsWhiteSpace(c) || char.IsPunctuation(c) || char.IsDigit(c))
                    continue;

                // 中文（CJK统一汉字）
                if ((c >= 0x4E00 && c <= 0x9FFF) || (c >= 0x3400 && c <= 0x4DBF))
                    chineseChars++;
                // 日文（平假名和片假名）
                else if ((c >= 0x3040 && c <= 0x309F) || (c >= 0x30A0 && c <= 0x30FF))
                    japaneseChars++;
                // 韩文
                else if (c >= 0xAC00 && c <= 0xD7AF)
                    koreanChars++;
                // 阿拉伯文
                else if (c >= 0x0600 && c <= 0x06FF)
                    arabicChars++;
                // 俄文
                else if (c >= 0x0400 && c <= 0x04FF)
                    russianChars++;
                // 英文（拉丁字母）
                else if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                    englishChars++;
                // 法文特有字符
                else if ("àáâäæçéèêëïîôöœùúûüÿ".Contains(char.ToLower(c)))
                    frenchChars++;
                // 德文特有字符
                else if ("äöüß".Contains(char.ToLower(c)))
                    germanChars++;
                // 西班牙文特有字符
                else if ("ñáéíóúü".Contains(char.ToLower(c)))
                    spanishChars++;
                // 意大利文特有字符
                else if ("àèéìíîòóù".Contains(char.ToLower(c)))
                    italianChars++;
            }

            // 计算主要语言类型
            var languageCounts = new Dictionary<string, int>
            {
                { "中文", chineseChars },
                { "English", englishChars },
                { "日本語", japaneseChars },
                { "한국어", koreanChars },
                { "العربية", arabicChars },
                { "Русский", russianChars },
                { "Français", frenchChars },
                { "Deutsch", germanChars },
                { "Español", spanishChars },
                { "Italiano", italianChars }
            };

            // 找到最高计数的语言
            var maxLanguage = languageCounts.OrderByDescending(x => x.Value).First();

            // 如果最高计数太低，返回未知
            if (maxLanguage.Value < 2)
                return "未知";

            // Example: "Hello, 世界!" counts 5 Latin letters and 2 CJK characters, so "English"
            // wins. "a1" counts only one letter, which is below the threshold of 2, so the result
            // is "未知". On a tie, the entry enumerated first wins, because OrderByDescending keeps
            // the input order for equal values.
            return maxLanguage.Key;
        }

        /// <summary>
        /// 检查检测到的语言是否与目标语言一致
        /// </summary>
        private bool IsSameLanguage(string detectedLanguage, string targetLanguage)
        {
            // 语言映射：将XAML资源键映射到检测结果
            var languageMappings = new Dictionary<string, string[]>
            {
                { "中文", new[] { "中文", "中文（简体）", "中文（繁体）", "Chinese" } },
                { "English", new[] { "English", "英语", "英文" } },
                { "日本語", new[] { "日本語", "日语", "日文", "Japanese" } },
                { "한국어", new[] { "한국어", "韩语", "韩文", "Korean" } },
                { "العربية", new[] { "العربية", "阿拉伯语", "Arabic" } },
                { "Русский", new[] { "Русский", "俄语", "俄文", "Russian" } },
                { "Français", new[] { "Français", "法语", "法文", "French" } },
                { "Deutsch", new[] { "Deutsch", "德语", "德文", "German" } },
                { "Español", new[] { "Español", "西班牙语", "西班牙文", "Spanish" } },
                { "Italiano", new[] { "Italiano", "意大利语", "Italian" } }
            };

            // 查找目标语言对应的匹配模式
            foreach (var mapping in languageMappings)
            {
                // The first group containing the detected name decides the answer. For example,
                // detected "English" with target "英文" gives true, and detected "中文" with target
                // "英文" gives false. "未知" is in no group, so it falls through to a case-insensitive
                // direct comparison, which is false for every combo-box target.
                if (mapping.Value.Contains(detectedLanguage))
                {
                    // 检测到的语言匹配这个组
                    // 检查目标语言是否也在同一个组里
                    return mapping.Value.Contains(targetLanguage);
                }
            }

            // 如果没有找到匹配，进行直接比较
            return string.Equals(detectedLanguage, targetLanguage, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 记录日志消息到统一的日志文件
        /// </summary>
        private static void LogMessage(string message)
        {
            // Static and file-based, so it works before InitializeComponent and inside the
            // constructor's catch. Each call opens, appends to and closes the file, and any I/O
            // failure is swallowed so logging never breaks the caller.
            try
            {
                // Millisecond timestamps keep the order of entries readable during the fast
                // start-up sequence.
                var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                var logEntry = $"[{timestamp}] [MainWindow] {message}";
                File.AppendAllText(logPath, logEntry + Environment.NewLine);
            }
            catch
            {
                // 日志记录失败，静默忽略
            }
        }
    }
}
