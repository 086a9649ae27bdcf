/*
 * Single-method contract with a parameterless ClosedWindow returning void.
 */
namespace SyreBex.Interface
{
    public interface IClosed
    {
        void ClosedWindow();
    }
}
