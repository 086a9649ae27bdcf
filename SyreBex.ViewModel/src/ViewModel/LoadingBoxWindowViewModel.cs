/*
 * Holds the total and remaining counts for a loading box; both setters go through SetProperty so
 * bound views are notified, and RemainingCount stays 0 until it is set.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    public class LoadingBoxWindowViewModel : BindableBase
    {
        private int _remainingCount;
        public int RemainingCount
        {
            get { return _remainingCount; }
            set { SetProperty(ref _remainingCount, value); }
        }

        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set { SetProperty(ref _totalCount, value); }
        }

        public LoadingBoxWindowViewModel(int totalCount)
        {
            TotalCount = totalCount;
        }
    }
}
