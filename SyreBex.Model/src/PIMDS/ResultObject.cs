/*
 * The outcome part of a statistics reply: an int code and an info string.
 */
namespace SyreBex.Model.PIMDS
{
    public class ResultObject
    {
        public int code
        {
            get;
            set;
        }
        public string info
        {
            get;
            set;
        }
    }
} 
