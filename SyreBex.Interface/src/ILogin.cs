/*
 * Contract returning a WPF Window created for a given URL string.
 */
using System.Windows;

namespace SyreBex.Interface
{
    public interface ILogin
    {
        Window CreateThirdPartLoiginWindow(string url);
    }
}
