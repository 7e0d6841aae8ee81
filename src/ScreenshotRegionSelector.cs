/*
 * Shows a full-screen modal overlay on which the user drags a rectangle over a frozen capture; a
 * confirmed rectangle comes back in virtual-screen pixels through SelectedRegion with a true
 * dialog result. On load the window is stretched over the union of all monitors, converted to
 * device-independent units. Press, move and release on the canvas track two corner points under
 * mouse capture. Each move redraws the outline, the size text and a clip that cuts the selection
 * out of the overlay. Release, Enter or a double-click confirm a selection wider and taller than 5
 * units; Escape or a right click cancel.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Image = System.Windows.Controls.Image;
using Rectangle = System.Windows.Shapes.Rectangle;
using Cursor = System.Windows.Input.Cursor;

namespace TelteNia
{
    public partial class ScreenshotRegionSelector : Window
    {
        /// <summary>
        /// Press point and current corner in window coordinates; either may be the larger, so
        /// GetSelectionRect orders them.
        /// </summary>
        private Point _startPoint;
        private Point _endPoint;
        private bool _isSelecting = false;
        /// <summary>
        /// Stays null unless a selection is confirmed, which is also the only path that sets a true
        /// dialog result.
        /// </summary>
        public Int32Rect? SelectedRegion { get; private set; }

        public ScreenshotRegionSelector(BitmapSource backgroundImage)
        {
            InitializeComponent();
            BackgroundImage.Source = backgroundImage;

            // 设置窗口覆盖整个虚拟屏幕（多显示器环境）
            Loaded += ScreenshotRegionSelector_Loaded;
        }

        /// <summary>
        /// Screen bounds are combined as in the capture, then divided by this window's single scale
        /// factor; e.g. a left edge at -1280 pixels becomes Left -853.33 at 150%.
        /// </summary>
        private void ScreenshotRegionSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // 使用WinForms的虚拟屏幕完整边界，支持多显示器
            int virtualLeft = Int32.MaxValue;
            int virtualTop = Int32.MaxValue;
            int virtualRight = Int32.MinValue;
            int virtualBottom = Int32.MinValue;

            // 正确遍历所有显示器，计算包含所有屏幕的虚拟边界
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                virtualLeft = Math.Min(virtualLeft, screen.Bounds.X);
                virtualTop = Math.Min(virtualTop, screen.Bounds.Y);
                virtualRight = Math.Max(virtualRight, screen.Bounds.Right);
                virtualBottom = Math.Max(virtualBottom, screen.Bounds.Bottom);
            }

            // A maximized window ignores Left, Top, Width and Height, so the state is reset before
            // they are set.
            WindowState = WindowState.Normal; // 先设置为Normal状态

            // 设置窗口覆盖整个虚拟屏幕（包括负坐标区域）
            // Screen bounds are in pixels, window placement in device-independent units.
            var dpi = VisualTreeHelper.GetDpi(this);
            Left = virtualLeft / dpi.DpiScaleX;
            Top = virtualTop / dpi.DpiScaleY;
            Width = (virtualRight - virtualLeft) / dpi.DpiScaleX;
            Height = (virtualBottom - virtualTop) / dpi.DpiScaleY;

            // 设置光标样式，让用户知道可以拖拽
            Cursor = System.Windows.Input.Cursors.Cross;
            // ForceCursor keeps the cross cursor even over child elements that set their own
            // cursor.
            ForceCursor = true;

            // 强制激活窗口以捕获鼠标事件
            Focus();
        }

        /// <summary>
        /// A right press cancels at any time, even in the middle of a drag.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                _isSelecting = true;
                _startPoint = e.GetPosition(this);
                // Both corners start at the press point, so the first redraw shows a 0 × 0
                // rectangle.
                _endPoint = _startPoint;

                // 显示选择矩形
                SelectionRectangle.Visibility = Visibility.Visible;

                // 显示尺寸信息
                SizeDisplay.Visibility = Visibility.Visible;

                // 更新选择矩形位置
                UpdateSelectionRectangle();

                // 捕获鼠标
                CaptureMouse();
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                // 右键取消
                DialogResult = false;
                Close();
            }
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // 保持光标为十字形，指示可以拖拽
            if (Cursor != System.Windows.Input.Cursors.Cross)
            {
                Cursor = System.Windows.Input.Cursors.Cross;
            }

            // Moves with no press in progress only restore the cursor.
            if (_isSelecting)
            {
                _endPoint = e.GetPosition(this);
                UpdateSelectionRectangle();
            }
        }

        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isSelecting)
            {
                _isSelecting = false;
                ReleaseMouseCapture();

                // 检查选择区域大小
                var rect = GetSelectionRect();
                // A plain click yields 0 × 0 and fails this test, so the outline and size text are
                // hidden and the window stays open for another try.
                if (rect.Width > 5 && rect.Height > 5)
                {
                    ConfirmSelection();
                }
                else
                {
                    // 选择区域太小，隐藏选择框
                    SelectionRectangle.Visibility = Visibility.Collapsed;
                    SizeDisplay.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    DialogResult = false;
                    Close();
                    break;
                case Key.Enter:
                    // Enter confirms whatever is drawn now; when it is 5 units or less,
                    // ConfirmSelection shows a message and keeps the window open.
                    ConfirmSelection();
                    break;
            }
        }

        private void ConfirmSelection()
        {
            var rect = GetSelectionRect();
            if (rect.Width > 5 && rect.Height > 5)
            {
                // 获取虚拟屏幕的实际左上角偏移
                int virtualLeft = Int32.MaxValue;
                int virtualTop = Int32.MaxValue;
                
                foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                {
                    virtualLeft = Math.Min(virtualLeft, screen.Bounds.X);
                    virtualTop = Math.Min(virtualTop, screen.Bounds.Y);
                }
                
                // 计算实际的屏幕坐标（加上虚拟屏幕的偏移）
                // The selection is in device-independent units, the capture in pixels.
                var dpi = VisualTreeHelper.GetDpi(this);
                // The position is scaled to pixels, truncated, then offset by the leftmost and
                // topmost screen edges. At 125%, a rectangle at (100.7, 50.2) on screens starting
                // at (-1280, 0) gives left (int)125.875 - 1280 = -1155 and top 62.
                double actualLeft = (int)(rect.X * dpi.DpiScaleX) + virtualLeft;
                double actualTop = (int)(rect.Y * dpi.DpiScaleY) + virtualTop;
                
                int left = (int)actualLeft;
                int top = (int)actualTop;
                // Width and height are scaled and truncated separately from the position, e.g.
                // 200.5 at 125% gives 250.
                int width = (int)(rect.Width * dpi.DpiScaleX);
                int height = (int)(rect.Height * dpi.DpiScaleY);

                // 确保至少1x1像素
                width = Math.Max(1, width);
                height = Math.Max(1, height);

                // The manager subtracts the virtual-screen origin from this rectangle to index
                // into the capture.
                SelectedRegion = new Int32Rect(left, top, width, height);
                DialogResult = true;
                Close();
            }
            else
            {
                // 选择区域太小，提示用户
                System.Windows.MessageBox.Show("选择区域太小，请重新选择", "提示", 
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void UpdateSelectionRectangle()
        {
            // Runs on the press and on every move during a drag, so the outline, size text and
            // mask always describe the same rectangle.
            var rect = GetSelectionRect();
            
            // 更新矩形位置
            System.Windows.Controls.Canvas.SetLeft(SelectionRectangle, rect.X);
            System.Windows.Controls.Canvas.SetTop(SelectionRectangle, rect.Y);

            // 更新矩形大小
            SelectionRectangle.Width = rect.Width;
            SelectionRectangle.Height = rect.Height;

            // 更新尺寸显示
            SizeText.Text = $"{rect.Width} × {rect.Height}";

            // 更新遮罩以显示选择区域
            UpdateOverlayMask(rect);
        }

        private Rect GetSelectionRect()
        {
            // Ordering the corners gives a positive size for any drag direction: start (300, 200)
            // and end (100, 50) give (100, 50, 200, 150).
            double left = Math.Min(_startPoint.X, _endPoint.X);
            double top = Math.Min(_startPoint.Y, _endPoint.Y);
            double width = Math.Abs(_endPoint.X - _startPoint.X);
            double height = Math.Abs(_endPoint.Y - _startPoint.Y);

            return new Rect(left, top, width, height);
        }

        private void UpdateOverlayMask(Rect selectionRect)
        {
            // 创建一个几何结构，只让选择区域显示原始图片
            var geometry = new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight));
            var selectionGeometry = new RectangleGeometry(selectionRect);
            // Exclude subtracts the selection from a window-sized rectangle, so the overlay is
            // drawn everywhere except over the selection, where the background image shows
            // through.
            var combinedGeometry = new CombinedGeometry(GeometryCombineMode.Exclude, geometry, selectionGeometry);

            OverlayMask.Clip = combinedGeometry;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Releases capture when the window closes in the middle of a drag, e.g. after Escape.
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            base.OnClosing(e);
        }

        // 双击选择整个区域
        protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Confirms only while the outline is visible, and ConfirmSelection's size check still
            // applies.
            if (SelectionRectangle.Visibility == Visibility.Visible)
            {
                ConfirmSelection();
            }
        }
    }
}
