/*
 * Single-method contract with a parameterless LoadingCapacityCompleted returning void.
 */
namespace SyreBex.Interface
{
    public interface IPanCapacity
    {
        void LoadingCapacityCompleted();
    }
}
