/*
 * Contract that creates a popup Window from a PopupType.PopupEnum plus any number of params
 * arguments, and closes it.
 */
using System.Windows;
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface IPopupOperate
    {
        Window CreatePopup(PopupType.PopupEnum popupType, params object[] param);

        void ClosePopup();
    }
}
