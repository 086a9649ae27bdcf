/*
 * Keeps a Popup placed against its window: once loaded, it hooks the window's move and resize
 * events and nudges its own offset.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace SyreBex.UserControls
{
    /// <summary>
    /// 跟随所在窗口移动、缩放的弹出层
    /// </summary>
    public class PopupFollowOwner : Popup
    {
        private Window owner;

        public PopupFollowOwner()
        {
            Loaded += (s, e) =>
            {
                // The owning window is looked up on Loaded; if there is none, nothing is hooked
                // and the popup stays put.
                owner = Window.GetWindow(this);
                if (owner != null)
                {
                    owner.LocationChanged += Follow;
                    owner.SizeChanged += Follow;
                }
            };
        }

        /// <summary>
        /// 偏移量微调一次再还原，促使 Popup 重新计算位置
        /// </summary>
        private void Follow(object sender, EventArgs e)
        {
            double offset = HorizontalOffset;
            HorizontalOffset = offset + 1;
            HorizontalOffset = offset;
        }
    }
}
