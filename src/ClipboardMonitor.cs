using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace TelteNia
{
    /// <summary>
    /// 剪切板监听 - 通过 AddClipboardFormatListener 接收 WM_CLIPBOARDUPDATE
    /// </summary>
    public class ClipboardMonitor : IDisposable
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RemoveClipboardFormatListener(IntPtr hwnd);

        private const int WM_CLIPBOARDUPDATE = 0x031D;

        private readonly IntPtr windowHandle;
        private readonly HwndSource source;
        private string lastText = "";
        private string lastTranslationResult = "";
        private DateTime pausedUntil = DateTime.MinValue;

        public event EventHandler<string> ClipboardTextChanged;

        public bool IsMonitoring { get; private set; }

        public ClipboardMonitor(Window window)
        {
            windowHandle = new WindowInteropHelper(window).Handle;
            source = HwndSource.FromHwnd(windowHandle);
        }

        public bool StartMonitoring()
        {
            if (IsMonitoring)
                return true;
            if (!AddClipboardFormatListener(windowHandle))
                return false;

            source.AddHook(WndProc);
            IsMonitoring = true;
            return true;
        }

        public bool StopMonitoring()
        {
            if (!IsMonitoring)
                return true;

            source.RemoveHook(WndProc);
            IsMonitoring = false;
            return RemoveClipboardFormatListener(windowHandle);
        }

        /// <summary>
        /// 记下程序自己的翻译结果，复制它时不再触发翻译
        /// </summary>
        public void SetLastTranslationResult(string text)
        {
            lastTranslationResult = text ?? "";
        }

        public void PauseMonitoring(double seconds)
        {
            pausedUntil = DateTime.Now.AddSeconds(seconds);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_CLIPBOARDUPDATE && DateTime.Now >= pausedUntil)
            {
                string text;
                try
                {
                    text = Clipboard.ContainsText() ? Clipboard.GetText() : "";
                }
                catch (ExternalException)
                {
                    // 剪切板正被其他程序占用，跳过这次更新
                    return IntPtr.Zero;
                }

                if (!string.IsNullOrWhiteSpace(text) && text != lastText && text != lastTranslationResult)
                {
                    lastText = text;
                    ClipboardTextChanged?.Invoke(this, text);
                }
            }
            return IntPtr.Zero;
        }

        public void Dispose()
        {
            StopMonitoring();
        }
    }
}
