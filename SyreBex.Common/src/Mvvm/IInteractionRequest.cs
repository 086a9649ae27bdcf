/*
 * Exposes one Raised event that carries InteractionRequestedEventArgs.
 */
using System;

namespace SyreBex.Common.Mvvm
{
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }
}
