using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace TelteNia
{
    /// <summary>
    /// 全局快捷键 - 通过 RegisterHotKey 注册 "Ctrl+Home"、"Ctrl+Shift+C"、"F1" 这样的组合键
    /// </summary>
    public class GlobalHotkeyManager : IDisposable
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private const int WM_HOTKEY = 0x0312;
        private const uint MOD_ALT = 0x0001;
        private const uint MOD_CONTROL = 0x0002;
        private const uint MOD_SHIFT = 0x0004;
        private const uint MOD_NOREPEAT = 0x4000;

        private readonly IntPtr windowHandle;
        private readonly HwndSource source;
        private readonly Dictionary<int, Action> callbacks = new Dictionary<int, Action>();
        private int nextId = 1;

        public GlobalHotkeyManager(Window window)
        {
            windowHandle = new WindowInteropHelper(window).Handle;
            source = HwndSource.FromHwnd(windowHandle);
            source.AddHook(WndProc);
        }

        public bool RegisterHotkey(string hotkey, Action callback)
        {
            if (!TryParseHotkey(hotkey, out uint modifiers, out uint virtualKey))
                return false;

            int id = nextId++;
            if (!RegisterHotKey(windowHandle, id, modifiers | MOD_NOREPEAT, virtualKey))
                return false;

            callbacks[id] = callback;
            return true;
        }

        public void UnregisterAll()
        {
            foreach (int id in callbacks.Keys)
            {
                UnregisterHotKey(windowHandle, id);
            }
            callbacks.Clear();
        }

        private static bool TryParseHotkey(string hotkey, out uint modifiers, out uint virtualKey)
        {
            modifiers = 0;
            virtualKey = 0;
            if (string.IsNullOrWhiteSpace(hotkey))
                return false;

            // 修饰键在前，最后一段是 WPF 的 Key 名称
            var parts = hotkey.Split('+', StringSplitOptions.TrimEntries);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                switch (parts[i])
                {
                    case "Ctrl": modifiers |= MOD_CONTROL; break;
                    case "Shift": modifiers |= MOD_SHIFT; break;
                    case "Alt": modifiers |= MOD_ALT; break;
                    default: return false;
                }
            }

            if (!Enum.TryParse(parts[^1], true, out Key key) || key == Key.None)
                return false;

            virtualKey = (uint)KeyInterop.VirtualKeyFromKey(key);
            return virtualKey != 0;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && callbacks.TryGetValue(wParam.ToInt32(), out var callback))
            {
                callback();
                handled = true;
            }
            return IntPtr.Zero;
        }

        public void Dispose()
        {
            UnregisterAll();
            source?.RemoveHook(WndProc);
        }
    }
}
