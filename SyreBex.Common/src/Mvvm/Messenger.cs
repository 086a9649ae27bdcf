/*
 * A single shared message hub reached through Instance(). Subscribers register an Action or
 * Action<T> under a string key, and each Notify overload calls the registered delegates that fit
 * its arguments. Registering the same delegate twice makes it run twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 按字符串键发布订阅的消息中心。无参消息送给无参订阅者，带参消息送给参数类型相符的订阅者
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger _instance = new Messenger();

        private readonly Dictionary<string, List<Delegate>> _actions = new Dictionary<string, List<Delegate>>();

        public static Messenger Instance()
        {
            return _instance;
        }

        public void Register(string key, Action action)
        {
            Add(key, action);
        }

        public void Register<T>(string key, Action<T> action)
        {
            Add(key, action);
        }

        public void Notify(string key)
        {
            // Calls only parameterless Action subscribers; Action<T> subscribers under the same
            // key are skipped.
            foreach (var action in Get(key).OfType<Action>())
            {
                action();
            }
        }

        public void Notify(string key, object arg)
        {
            foreach (var action in Get(key))
            {
                var type = action.GetType();
                if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Action<>))
                {
                    continue;
                }
                var argType = type.GetGenericArguments()[0];
                // For a null arg, only reference or Nullable<T> parameter types match:
                // Action<string> and Action<int?> receive it, while Action<int> is skipped. For a
                // non-null arg the parameter type must accept the value, so Action<object>
                // receives anything.
                if (arg == null ? (!argType.IsValueType || Nullable.GetUnderlyingType(argType) != null) : argType.IsInstanceOfType(arg))
                {
                    // DynamicInvoke wraps a subscriber's exception in TargetInvocationException,
                    // which stops the remaining subscribers.
                    action.DynamicInvoke(arg);
                }
            }
        }

        private void Add(string key, Delegate action)
        {
            lock (_actions)
            {
                if (!_actions.TryGetValue(key, out var list))
                {
                    _actions[key] = list = new List<Delegate>();
                }
                list.Add(action);
            }
        }

        private List<Delegate> Get(string key)
        {
            lock (_actions)
            {
                // Returns a copy taken under the lock, so handlers run outside the lock and may
                // register under the same key mid-notify without changing the current round.
                return _actions.TryGetValue(key, out var list) ? list.ToList() : new List<Delegate>();
            }
        }
    }
}
