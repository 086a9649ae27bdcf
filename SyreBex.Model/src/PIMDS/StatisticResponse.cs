/*
 * Pairs a ResultObject outcome with a list of DataObject entries, each holding a source and its
 * count.
 */
using System.Collections.Generic;

namespace SyreBex.Model.PIMDS
{
    public class StatisticResponse
    {
        public ResultObject result
        {
            get;
            set;
        }
        public List<DataObject> data
        {
            get;
            set;
        }

    }
}
