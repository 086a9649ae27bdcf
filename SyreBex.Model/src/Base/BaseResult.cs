/*
 * Holds an error number that defaults to zero, and a scenario id.
 */
namespace SyreBex.Model.Base
{
    public class BaseResult
    {
        public int errorNo = 0;

        public string scenarioId;
    }
}
