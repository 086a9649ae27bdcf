using System.Windows;

namespace SyreBex.Controls
{
    /// <summary>
    /// 由视图模型关闭窗口：把窗口的 DialogCloser.DialogResult 绑定到视图模型的 CloseTrigger（bool?），
    /// 视图模型给它赋 true 或 false 时窗口关闭；以 ShowDialog 打开的窗口同时得到该 DialogResult
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(null, OnDialogResultChanged));

        public static bool? GetDialogResult(Window window)
        {
            return (bool?)window.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(Window window, bool? value)
        {
            window.SetValue(DialogResultProperty, value);
        }

        private static void OnDialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            bool? result = (bool?)e.NewValue;
            if (window == null || result == null)
            {
                return;
            }

            try
            {
                window.DialogResult = result;
            }
            catch (System.InvalidOperationException)
            {
                // DialogResult can only be set on a window shown by ShowDialog; any other window is
                // just closed.
                window.Close();
            }
        }
    }
}
