/*
 * Pairs a gallery file with the list item element that shows it.
 */
using System.Windows;
using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Gallery
{
    /// <summary>
    /// 一个待绘制或待下载缩略图的可见项：图库文件及其列表项容器
    /// </summary>
    public class WorkItem
    {
        public GalleryFile file;

        public UIElement uiElement;
    }
}
