/*
 * One statistic entry: a source string and its summed count as an int.
 */
namespace SyreBex.Model.PIMDS
{
    public class DataObject
    {
        public string source
        {
            get;
            set;
        }
        public int sumNum
        {
            get;
            set;
        }
    }

   
}
