using System;
using System.Collections.Generic;

namespace SyreBex.Common.Virtualization.Pageing
{
    /// <summary>
    /// The items of one page as a provider returns them, with the time they were read.
    /// </summary>
    public class PagedSourceItemsPacket<T>
    {
        public IEnumerable<T> Items { get; set; }

        public DateTime LoadedAt { get; set; }
    }
}
