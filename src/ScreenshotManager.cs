/*
 * Captures the whole desktop across all monitors into a GDI+ bitmap, turns bitmaps into frozen WPF
 * images and opens them in image windows. A full-screen shot is converted and shown directly. A
 * region shot first shows the converted capture in a modal selector, then crops the same capture
 * by the returned pixel rectangle and opens the crop at the selection's place. Each entry point
 * catches its own failures and shows them in a message box, while the capture, conversion and crop
 * helpers log and rethrow.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Forms;

namespace TelteNia
{
    /// <summary>
    /// Every member is static and no state is kept between calls; the P/Invoke declarations expose
    /// the GDI calls used by the capture.
    /// </summary>
    public class ScreenshotManager
    {
        #region P/Invoke声明
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);
      
        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, 
                                       IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

        [DllImport("user32.dll")]
        private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public struct POINT
        {
            public int X;
            public int Y;
        }

        // 常量
        private const uint SRCCOPY = 0x00CC0020;
        #endregion

        // 截图方法
        public static Bitmap CaptureFullScreen()
        {
            // The screen is copied twice: from the desktop DC into an off-screen compatible
            // bitmap, then from there into the managed bitmap through its device context.
            try
            {
                // 使用 WinForms 的屏幕信息获取虚拟屏幕的完整边界
                int virtualLeft = int.MaxValue;
                int virtualTop = int.MaxValue;
                int virtualRight = int.MinValue;
                int virtualBottom = int.MinValue;

                // 遍历所有屏幕，计算虚拟屏幕的完整边界
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                {
                    virtualLeft = Math.Min(virtualLeft, screen.Bounds.X);
                    virtualTop = Math.Min(virtualTop, screen.Bounds.Y);
                    virtualRight = Math.Max(virtualRight, screen.Bounds.Right);
                    virtualBottom = Math.Max(virtualBottom, screen.Bounds.Bottom);
                }

                // 计算虚拟屏幕的总尺寸
                int virtualWidth = virtualRight - virtualLeft;
                // The size is the union of all screen bounds. A 1920×1080 primary at (0, 0) and a
                // 1280×1024 screen at (-1280, 0) give left -1280, right 1920, width 3200 and
                // height 1080.
                int virtualHeight = virtualBottom - virtualTop;

                // 创建一个足够大的位图来覆盖整个虚拟屏幕
                var bitmap = new Bitmap(virtualWidth, virtualHeight, PixelFormat.Format32bppArgb);

                IntPtr desktopWindow = GetDesktopWindow();
                IntPtr desktopDC = GetWindowDC(desktopWindow);
                IntPtr memoryDC = CreateCompatibleDC(desktopDC);
                IntPtr bitmapHandle = CreateCompatibleBitmap(desktopDC, virtualWidth, virtualHeight);
                // The object previously selected into the memory DC is kept so it can be selected
                // back before the bitmap is deleted; GDI does not delete a bitmap that is still
                // selected into a DC.
                IntPtr oldBitmap = SelectObject(memoryDC, bitmapHandle);

                // 从虚拟屏幕的实际起始位置开始复制，而不是假设从(0,0)开始
                BitBlt(memoryDC, 0, 0, virtualWidth, virtualHeight,
                       desktopDC, virtualLeft, virtualTop, SRCCOPY);

                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // The managed bitmap's DC is valid only between GetHdc and ReleaseHdc, and
                    // GDI+ cannot use the bitmap while the DC is held.
                    IntPtr hdcBitmap = graphics.GetHdc();
                    BitBlt(hdcBitmap, 0, 0, virtualWidth, virtualHeight,
                           memoryDC, 0, 0, SRCCOPY);
                    graphics.ReleaseHdc(hdcBitmap);
                }

                // 清理资源
                SelectObject(memoryDC, oldBitmap);
                DeleteObject(bitmapHandle);
                DeleteDC(memoryDC);
                ReleaseDC(IntPtr.Zero, desktopDC);

                // The caller owns the returned bitmap and must dispose it; both entry points here
                // wrap it in a using block.
                return bitmap;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"截图失败: {ex.Message}");
                // Rethrown after logging so the entry points can show the error.
                throw;
            }
        }

        // 将位图转换为BitmapSource
        public static BitmapSource ConvertToBitmapSource(Bitmap bitmap)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    // 保存为PNG以保持质量
                    bitmap.Save(memoryStream, ImageFormat.Png);
                    // Rewinds the stream so the decoder reads the PNG from its start.
                    memoryStream.Position = 0;

                    // 使用BitmapImage加载
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                    // when the using block ends and the result no longer depends on it.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    // Freezing makes the image read-only and usable from any thread.
                    bitmapImage.Freeze();

                    return bitmapImage;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"转换位图失败: {ex.Message}");
                throw;
            }
        }

     
        // 截图并显示
        public static void TakeFullScreenshotAndShow()
        {
            try
            {
                // 获取截图
                using (var bitmap = CaptureFullScreen())
                {
                    // 创建显示窗口
                    var bitmapSource = ConvertToBitmapSource(bitmap);
                    // The capture is disposed right after the window is shown; the window is
                    // unaffected, because the converted image holds its own decoded pixels.
                    var screenshotWindow = new ScreenshotImageWindow(bitmapSource);
                    screenshotWindow.Show();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"全屏截图操作失败: {ex.Message}");
                System.Windows.MessageBox.Show($"全屏截图失败: {ex.Message}", "错误", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        public static void TakeRegionScreenshotAndShow()
        {
            try
            {
                // 捕获整个屏幕
                using (var fullScreenBitmap = CaptureFullScreen())
                {
                    var fullScreenSource = ConvertToBitmapSource(fullScreenBitmap);

                    // 显示区域选择窗口
                    var selector = new ScreenshotRegionSelector(fullScreenSource);
                    // ShowDialog blocks until the selector closes. Escape or a right click gives
                    // false and leaves the region null, so nothing opens.
                    if (selector.ShowDialog() == true && selector.SelectedRegion.HasValue)
                    {
                        // 裁剪选定区域
                        var region = selector.SelectedRegion.Value;
                        // The region is in virtual-screen pixels while the capture starts at the
                        // virtual origin, so the crop is shifted by that origin.
                        var croppedBitmap = CropBitmap(fullScreenBitmap, new System.Windows.Int32Rect(
                            region.X - SystemInformation.VirtualScreen.Left, region.Y - SystemInformation.VirtualScreen.Top, region.Width, region.Height));

                        // 创建截图窗口
                        var croppedSource = ConvertToBitmapSource(croppedBitmap);
                        // The crop opens at the selection's position so it appears to float in
                        // place; the window is placed in device-independent units, not pixels.
                        var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(selector);
                        // A region starting at pixel (300, 150) at 150% scaling places the window
                        // at (200, 100).
                        var screenshotWindow = new ScreenshotImageWindow(croppedSource, region.X / dpi.DpiScaleX, region.Y / dpi.DpiScaleY);
                        screenshotWindow.Show();

                        // 清理资源
                        croppedBitmap.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"区域截图操作失败: {ex.Message}");
                System.Windows.MessageBox.Show($"区域截图失败: {ex.Message}", "错误", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        // 保持向后兼容的旧方法
        public static void TakeScreenshotAndShow()
        {
            // Delegates to the full-screen capture.
            TakeFullScreenshotAndShow();
        }

        // 裁剪位图
        private static Bitmap CropBitmap(Bitmap source, System.Windows.Int32Rect cropRegion)
        {
            try
            {
                // The new bitmap has the region's size and the draw copies pixels 1:1, e.g. a
                // 400×300 region at (150, 40) in the capture lands at (0, 0).
                var croppedBitmap = new Bitmap(cropRegion.Width, cropRegion.Height);

                using (var graphics = Graphics.FromImage(croppedBitmap))
                {
                    graphics.DrawImage(source,
                        new System.Drawing.Rectangle(0, 0, cropRegion.Width, cropRegion.Height),
                        new System.Drawing.Rectangle(cropRegion.X, cropRegion.Y, cropRegion.Width, cropRegion.Height),
                        GraphicsUnit.Pixel);
                }

                return croppedBitmap;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"裁剪位图失败: {ex.Message}");
                throw;
            }
        }

    }
}
