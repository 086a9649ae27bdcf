namespace SyreBex.Interface
{
    /// <summary>
    /// Single-method contract with a parameterless SetFocus returning void.
    /// </summary>
    public interface IWindowOperation
    {
        void SetFocus();
    }
}
