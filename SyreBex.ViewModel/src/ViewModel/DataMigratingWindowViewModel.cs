/*
 * Backs the data-migration notice window. Both commands close the window through AppManager. The
 * detail command then opens the portal's help path with Process.Start, which still runs when App
 * is null and the close call is skipped.
 */
using SyreBex.Global;
using SyreBex.Service;
using System.Diagnostics;
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    public class DataMigratingWindowViewModel : BindableBase
    {

       
        /// <summary>
        /// 关闭标题栏命令
        /// </summary>
        public RelayCommand CloseWindowCommand { get; set; }


        public RelayCommand OpenDetailCommand { get; set; }

        public DataMigratingWindowViewModel()
        {
            CloseWindowCommand = new RelayCommand(CloseWindow);
            OpenDetailCommand = new RelayCommand(OpenDetail);
        }

        private void OpenDetail()
        {
            AppManager.Instance.App?.CloseDataMigratingWindow();
            Process.Start(InterfaceDescription.PortalUrl+"/dataversiontwohelp");
        }
        /// <summary>
        /// 关闭提示窗口
        /// </summary>
        private void CloseWindow()
        {
            AppManager.Instance.App?.CloseDataMigratingWindow();
        }
    }
}
