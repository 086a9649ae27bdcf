/*
 * Window that only loads its XAML and takes a view model created by name as its DataContext; it
 * has no close logic of its own.
 */
namespace SyreBex.Controls
{
    /// <summary>
    /// 数据迁移中提示。视图模型为 SyreBex.ViewModel.DataMigratingWindowViewModel（013），由 IApp.CloseDataMigratingWindow 关闭
    /// </summary>
    public partial class DataMigratingWindow : CommonWindow
    {
        public DataMigratingWindow()
        {
            InitializeComponent();
            DataContext = ViewModelFactory.Create("DataMigratingWindowViewModel");
        }
    }
}
