using System;
using System.Collections.Concurrent;

namespace SyreBex.Common.VirtualizingCollection
{
    /// <summary>
    /// Runs the virtualizing collections' notifications on the UI thread: actions are queued and
    /// ProcessActions, called from a dispatcher timer, hands them to UiThreadExcecuteAction. Until
    /// that action is set, actions run at once on the calling thread.
    /// </summary>
    public class VirtualizationManager
    {
        private static readonly VirtualizationManager _instance = new VirtualizationManager();

        private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();

        public static VirtualizationManager Instance => _instance;

        public static bool IsInitialized => _instance.UiThreadExcecuteAction != null;

        public Action<Action> UiThreadExcecuteAction { get; set; }

        public void RunOnUi(Action action)
        {
            if (IsInitialized)
            {
                _actions.Enqueue(action);
            }
            else
            {
                action();
            }
        }

        public void ProcessActions()
        {
            while (_actions.TryDequeue(out var action))
            {
                UiThreadExcecuteAction(action);
            }
        }
    }
}
