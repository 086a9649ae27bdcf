/*
 * Lets a view model ask its view to act. The view model calls Raise with a Notification, each
 * Raised subscriber receives it together with a Callback, and the view invokes that Callback when
 * it has finished.
 */
using System;
using SyreBex.Common.Enum;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 视图模型向视图发出的请求：视图订阅 Raised，按 Method 处理
    /// </summary>
    public class InteractionRequest<T> : IInteractionRequest where T : Notification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, null);
        }

        public void Raise(T context, Action<T> callback)
        {
            // Wraps the callback so Callback is never null; with no callback it does nothing. If
            // Raised has no subscriber, the callback never runs.
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public Notification Context { get; private set; }

        /// <summary>
        /// 视图处理完请求后调用
        /// </summary>
        public Action Callback { get; private set; }
    }

    /// <summary>
    /// 请求内容：方法名与参数
    /// </summary>
    public class Notification
    {
        public string Method { get; set; }

        public object Parameter { get; set; }

        public ModuleType ModuleType { get; set; }
    }
}
