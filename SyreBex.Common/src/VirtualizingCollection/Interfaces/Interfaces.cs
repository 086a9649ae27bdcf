using System;

namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
    /// <summary>
    /// Event declaration rising when exposed collection should notify change on count of items
    /// </summary>
    public delegate void OnCountChanged(object sender, EventArgs e);

    /// <summary>
    /// Interface enabling notification of count
    /// </summary>
    public interface INotifyCountChanged
	{
		/// <summary>
		/// Uses the custom OnCountChanged delegate, so handlers get plain EventArgs without the new
		/// count.
		/// </summary>
		event OnCountChanged CountChanged;
	}
}
