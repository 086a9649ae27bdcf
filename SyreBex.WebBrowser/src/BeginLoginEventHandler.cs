/*
 * Delegate shape for begin-login notifications with a sender and RoutedEventArgs.
 */
using System.Windows;

namespace SyreBex.WebBrowser
{
    public delegate void BeginLoginEventHandler(object sender, RoutedEventArgs e);
}
