/*
 * Three popup dialog image kinds, fixed at values 0, 1 and 2.
 */
namespace SyreBex.ViewModel
{
    public enum PopupDialogImageType
    {
        OperateOK=0,
        OperateError =1,
        Loading =2
    }
}
