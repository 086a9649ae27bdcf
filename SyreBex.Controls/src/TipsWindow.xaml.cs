/*
 * Export result notice, read from a view model created by name. On Loaded its text is split into
 * plain text and a trailing link. Clicking the link opens Explorer with the file selected and
 * closes the window; OK just closes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using SyreBex.Utils.Helpers;

namespace SyreBex.Controls
{
    /// <summary>
    /// 导出结果提示。视图模型为 SyreBex.ViewModel.TipsViewModel（013），调用方在显示前填入 AllString、LinkString、FilePath
    /// </summary>
    public partial class TipsWindow : CommonWindow
    {
        private readonly dynamic _viewModel;

        public TipsWindow()
        {
            InitializeComponent();
            _viewModel = ViewModelFactory.Create("TipsViewModel");
            DataContext = _viewModel;
        }

        /// <summary>
        /// AllString 以 LinkString 结尾时，结尾部分显示为链接
        /// </summary>
        private void TipsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Null strings count as empty, so the split below never sees null.
            string all = (string)_viewModel.AllString ?? string.Empty;
            string link = (string)_viewModel.LinkString ?? string.Empty;
            // Ordinal match: with all "Export done, open folder" and link "open folder", runText
            // gets "Export done, " and runLink "open folder". If link is empty or not at the end,
            // all the text stays plain.
            bool hasLink = link.Length > 0 && all.EndsWith(link, StringComparison.Ordinal);
            runText.Text = hasLink ? all.Substring(0, all.Length - link.Length) : all;
            runLink.Text = hasLink ? link : string.Empty;
        }

        /// <summary>
        /// 在资源管理器中显示文件
        /// </summary>
        private void Link_Click(object sender, RoutedEventArgs e)
        {
            string filePath = (string)_viewModel.FilePath;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            try
            {
                // Quoting keeps a path with spaces as one argument; /select opens the containing
                // folder with the file highlighted.
                Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            // Closes even if starting Explorer failed; that failure is only logged.
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
