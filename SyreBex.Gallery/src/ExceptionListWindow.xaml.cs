/*
 * Shows a list of exceptions. The constructor wraps the given models in an
 * ExceptionListWindowViewModel and sets it as DataContext before InitializeComponent, so the XAML
 * bindings resolve against it from the start.
 */
using System.Collections.Generic;
using System.Windows;
using Application = System.Windows.Application;
using System.Windows.Controls;
using System.Windows.Documents;
using SyreBex.Controls;
using SyreBex.Gallery.Model;
using SyreBex.Gallery.ViewModel;


namespace SyreBex.Gallery
{
    /// <summary>
    ///     ExceptionListWindow.xaml的交互逻辑
    /// </summary>
    public partial class ExceptionListWindow : CommonWindow
    {
        public ExceptionListWindowViewModel _viewModel;

        public ExceptionListWindow(List<ExceptionModel> exceptionModels)
        {
            _viewModel = new ExceptionListWindowViewModel(exceptionModels);
            DataContext = _viewModel;
            InitializeComponent();
        }
    }
}
