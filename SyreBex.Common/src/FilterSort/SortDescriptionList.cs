using System.Collections.Generic;
using System.ComponentModel;

namespace SyreBex.Common.FilterSort
{
    /// <summary>
    /// The sort descriptions a filtered, sorted provider applies.
    /// </summary>
    public class SortDescriptionList : List<SortDescription>
    {
    }
}
