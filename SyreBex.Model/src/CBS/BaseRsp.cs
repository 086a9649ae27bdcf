/*
 * A minimal response shape with an int result code and an info string, both as public fields.
 */
namespace SyreBex.Model.CBS
{
    public class BaseRsp
    {
        public int result;

        public string info;
    }
}
