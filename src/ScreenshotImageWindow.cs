/*
 * Shows one captured image in its own window, where the user can drag it, zoom it with the wheel
 * or menu commands, and save, copy, set as wallpaper, inspect or close it. The constructor stores
 * the image's pixel size as the baseline. Every zoom path divides by that baseline to keep the
 * scale fields current, and only the info dialog reads those fields. Dragging subscribes the move
 * and release handlers on each left press and holds mouse capture until release. Wheel zooming
 * shifts the window so the point under the cursor stays put, while the menu zoom commands only
 * resize the image.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace TelteNia
{
    public partial class ScreenshotImageWindow : Window
    {
        // Win32 API 声明
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);
        /// <summary>
        /// True only between a left press and its release; the move handler ignores events while it
        /// is false, even if it is still subscribed.
        /// </summary>
        private bool _isDragging = false;
        /// <summary>
        /// Cursor position within the window at the moment of the press; it is never updated during
        /// a drag, because the window itself moves under the cursor.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Current image size divided by the original pixel size, e.g. 1.21 after two wheel steps
        /// up; every zoom path and Reset update it, and only the info dialog reads it.
        /// </summary>
        private double _scaleX = 1.0;
        private double _scaleY = 1.0;
        private double _originalWidth;
        private double _originalHeight;
        /// <summary>
        /// Limits for each side of the image. The wheel needs both sides inside 50..2000, the
        /// zoom-in command checks only the upper limit, and the zoom-out command checks only the
        /// lower one.
        /// </summary>
        private const double MIN_SIZE = 50.0;
        private const double MAX_SIZE = 2000.0;
        public ScreenshotImageWindow(BitmapSource image, double? left = null, double? top = null)
        {
            InitializeComponent();
            ScreenshotImage.Source = image;
            // 设置图片尺寸
            int width = image.PixelWidth;
            int height = image.PixelHeight;
            _originalWidth = width;
            _originalHeight = height;
            ScreenshotImage.Width = _originalWidth;
            ScreenshotImage.Height = _originalHeight;
            // 设置窗口初始位置
            if (left.HasValue && top.HasValue)
            {
                this.Left = left.Value;
                this.Top = top.Value;
            }
            else
            {
                // Centering uses only the work area's size: a 1920×1040 work area and an 800×600
                // image give Left 560 and Top 220, and an image wider than the work area gives a
                // negative Left.
                var screenBounds = SystemParameters.WorkArea;
                var x = (screenBounds.Width - _originalWidth) / 2;
                var y = (screenBounds.Height - _originalHeight) / 2;
                this.Left = x;
                this.Top = y;
            }
        }
        /// <summary>
        /// Only the left button starts a drag; capture keeps move and release events arriving here
        /// even after the cursor leaves the window.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                _isDragging = true;
                _startPoint = e.GetPosition(this);
                this.CaptureMouse();
                // A drag whose release was lost with the capture left both attached; they are
                // detached first so each stays attached once.
                this.MouseMove -= Window_MouseMove;
                this.MouseUp -= Window_MouseUp;
                this.MouseMove += Window_MouseMove;
                this.MouseUp += Window_MouseUp;
            }
        }
        /// <summary>
        /// The offset from the grab point is added to the window position, which brings the grab
        /// point back under the cursor. Grabbing at (100, 50) and moving to (110, 50) in window
        /// coordinates shifts Left by 10, after which the cursor is again at (100, 50).
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                var currentPoint = e.GetPosition(this);
                var deltaX = currentPoint.X - _startPoint.X;
                var deltaY = currentPoint.Y - _startPoint.Y;
                this.Left += deltaX;
                this.Top += deltaY;
            }
        }
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;
                this.ReleaseMouseCapture();
                this.MouseMove -= Window_MouseMove;
                this.MouseUp -= Window_MouseUp;
            }
        }
        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Any positive delta zooms in by 10% and any other delta zooms out by 10%, one step
            // per event whatever the delta's size.
            var zoomFactor = e.Delta > 0 ? 1.1 : 0.9;
            var newWidth = ScreenshotImage.Width * zoomFactor;
            var newHeight = ScreenshotImage.Height * zoomFactor;
            // 检查是否超出最小/最大尺寸限制
            if (newWidth >= MIN_SIZE && newWidth <= MAX_SIZE &&
                newHeight >= MIN_SIZE && newHeight <= MAX_SIZE)
            {
                // 保持鼠标位置相对于图片的比例
                var mousePosition = e.GetPosition(ScreenshotImage);
                var relativeX = mousePosition.X / ScreenshotImage.Width;
                var relativeY = mousePosition.Y / ScreenshotImage.Height;
                // 计算新的窗口位置（相机视角缩放原理）
                var deltaWidth = newWidth - ScreenshotImage.Width;
                // The window moves left and up by the cursor's fraction of the growth. An 800×600
                // image zoomed in becomes 880×660; with the cursor at its center (0.5, 0.5) the
                // window moves 40 left and 30 up, so the center stays under the cursor.
                var deltaHeight = newHeight - ScreenshotImage.Height;
                // 调整窗口位置，使鼠标下的点保持相对位置不变
                this.Left -= deltaWidth * relativeX;
                this.Top -= deltaHeight * relativeY;
                // 应用新的尺寸
                ScreenshotImage.Width = newWidth;
                // The size is applied only after the position step, because the fractions and
                // deltas above are read from the old size.
                ScreenshotImage.Height = newHeight;
                // 更新缩放比例
                _scaleX = newWidth / _originalWidth;
                // The whole step is skipped when either side would leave 50..2000; e.g. 1900 × 1.1
                // = 2090, so neither size nor position changes.
                _scaleY = newHeight / _originalHeight;
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
            else if (e.Key == Key.Delete)
            {
                this.Close();
            }
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.Focus();
        }
        // 右键菜单事件处理
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Any failure in the dialog, the encoding or the file write is caught and shown in a
            // message box, so it never leaves the menu handler.
            try
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "PNG图片 (*.png)|*.png|JPEG图片 (*.jpg)|*.jpg|BMP图片 (*.bmp)|*.bmp",
                    DefaultExt = "png",
                    FileName = $"Screenshot_{DateTime.Now:yyyyMMdd_HHmmss}"
                };
                if (saveFileDialog.ShowDialog() == true)
                {
                    // The encoder follows the extension of the chosen file name, not the selected
                    // filter.
                    var encoder = GetEncoder(saveFileDialog.FileName);
                    SaveImageToFile(ScreenshotImage.Source as BitmapSource, saveFileDialog.FileName, encoder);
                    CustomMessageBox.ShowInformation("图片已保存到：\n" + saveFileDialog.FileName, "保存成功");
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowError($"保存图片失败：{ex.Message}", "保存失败");
            }
        }
        private void CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetImage(ScreenshotImage.Source as BitmapSource);
                CustomMessageBox.ShowInformation("图片已复制到剪贴板", "复制成功");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowError($"复制到剪贴板失败：{ex.Message}", "复制失败");
            }
        }
        private void SetAsWallpaper_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 保存图片到临时文件
                var tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"wallpaper_{DateTime.Now:yyyyMMdd_HHmmss}.png");
                SaveImageToFile(ScreenshotImage.Source as BitmapSource, tempPath, new PngBitmapEncoder());
                // 设置为壁纸
                SetWallpaper(tempPath);
                CustomMessageBox.ShowInformation("桌面壁纸已设置", "设置成功");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowError($"设置壁纸失败：{ex.Message}", "设置失败");
            }
        }
        /// <summary>
        /// Grows the image by 20% without moving the window, unlike wheel zooming, and skips the
        /// step if either side would exceed 2000.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            var zoomFactor = 1.2;
            var newWidth = ScreenshotImage.Width * zoomFactor;
            var newHeight = ScreenshotImage.Height * zoomFactor;
            if (newWidth <= MAX_SIZE && newHeight <= MAX_SIZE)
            {
                ScreenshotImage.Width = newWidth;
                ScreenshotImage.Height = newHeight;
                _scaleX = newWidth / _originalWidth;
                _scaleY = newHeight / _originalHeight;
            }
        }
        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            var zoomFactor = 0.8;
            var newWidth = ScreenshotImage.Width * zoomFactor;
            var newHeight = ScreenshotImage.Height * zoomFactor;
            // Shrinks the image by 20% and skips the step if either side would fall below 50; e.g.
            // 60 × 0.8 = 48 is refused.
            if (newWidth >= MIN_SIZE && newHeight >= MIN_SIZE)
            {
                ScreenshotImage.Width = newWidth;
                ScreenshotImage.Height = newHeight;
                _scaleX = newWidth / _originalWidth;
                _scaleY = newHeight / _originalHeight;
            }
        }
        private void ResetSize_Click(object sender, RoutedEventArgs e)
        {
            ScreenshotImage.Width = _originalWidth;
            ScreenshotImage.Height = _originalHeight;
            _scaleX = 1.0;
            _scaleY = 1.0;
        }
        private void ShowImageInfo_Click(object sender, RoutedEventArgs e)
        {
            var bitmapSource = ScreenshotImage.Source as BitmapSource;
            // Nothing is shown when the source is not a BitmapSource. The current size is
            // truncated to whole numbers and the scale is printed with two decimals.
            if (bitmapSource != null)
            {
                var info = $"图片信息：\n\n" +
                          $"原始尺寸：{bitmapSource.PixelWidth} × {bitmapSource.PixelHeight}\n" +
                          $"当前尺寸：{(int)ScreenshotImage.Width} × {(int)ScreenshotImage.Height}\n" +
                          $"缩放比例：{_scaleX:F2} × {_scaleY:F2}\n" +
                          $"DPI：{bitmapSource.DpiX:F0} × {bitmapSource.DpiY:F0}\n" +
                          $"格式：{bitmapSource.Format}";
                CustomMessageBox.ShowInformation(info, "图片信息");
            }
        }
        private void CloseImage_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        // 辅助方法
        private BitmapEncoder GetEncoder(string fileName)
        {
            // Matching ignores case. ".jpg" and ".jpeg" share a JPEG encoder at quality 95, and
            // anything else, including a name with no extension, falls back to PNG.
            var extension = System.IO.Path.GetExtension(fileName).ToLower();
            switch (extension)
            {
                case ".png":
                    return new PngBitmapEncoder();
                case ".jpg":
                case ".jpeg":
                    return new JpegBitmapEncoder { QualityLevel = 95 };
                case ".bmp":
                    return new BmpBitmapEncoder();
                default:
                    return new PngBitmapEncoder();
            }
        }
        /// <summary>
        /// Writes nothing when the source is null. Each call needs a fresh encoder, because the
        /// frame added here stays in the encoder.
        /// </summary>
        private void SaveImageToFile(BitmapSource? source, string fileName, BitmapEncoder encoder)
        {
            if (source != null)
            {
                encoder.Frames.Add(BitmapFrame.Create(source));
                using (var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                {
                    encoder.Save(fileStream);
                }
            }
        }
        /// <summary>
        /// Throws when the system call returns zero, so the wallpaper menu handler's catch reports
        /// the failure.
        /// </summary>
        private void SetWallpaper(string imagePath)
        {
            // Flags 0x01 and 0x02 write the change to the user profile and broadcast it; a zero
            // return is a refusal, reported by the caller.
            if (SystemParametersInfo(20, 0, imagePath, 0x02 | 0x01) == 0) // SPI_SETDESKWALLPAPER
            {
                throw new InvalidOperationException("系统拒绝更改桌面壁纸");
            }
        }
    }
}
