/*
 * Builds a runtime implementation of an interface T with .NET Framework remoting.
 * GetTransparentProxy hands out an object whose every member call arrives in Invoke as a message.
 * Invoke logs the member name in Calls, then either runs the answer registered with On for that
 * name, passing the call's arguments, or returns EmptyOf the declared return type. Answers are
 * keyed by the bare member name, so overloads share one answer, and properties are matched through
 * accessor names such as get_X.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;

namespace Lorvino.Tests.Presenting
{
    /// <summary>
    /// An interface answered by name ("Connect", "get_UserAccount"); any other member gives its
    /// type's empty value (no value, a completed task, a silent stream). Calls are recorded.
    /// </summary>
    internal class Fake<T> : RealProxy, IRemotingTypeInfo where T : class
    {
        private readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();

        public Fake() : base(typeof(T))
        {
        }

        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// Casts the proxy to T; every call on it goes through Invoke.
        /// </summary>
        public T Object => (T)GetTransparentProxy();

        /// <summary>
        /// It may also be cast to other interfaces, which it answers the same way.
        /// </summary>
        public string TypeName { get; set; } = typeof(T).FullName;

        /// <summary>
        /// Accepting any interface lets the proxy be cast to interfaces other than T, while casts
        /// to classes are refused.
        /// </summary>
        public bool CanCastTo(Type fromType, object o) => fromType.IsInterface;

        /// <summary>
        /// A later On for the same name replaces the earlier answer; returning this allows
        /// chaining.
        /// </summary>
        public Fake<T> On(string member, Func<object[], object> answer)
        {
            answers[member] = answer;
            return this;
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            // Calls may arrive from several threads, so adding to the list is locked.
            lock (Calls)
            {
                Calls.Add(method.Name);
            }

            // An answer's result is returned as is, so it must already fit the member's return
            // type.
            var result = answers.TryGetValue(method.Name, out var answer) ? answer(call.Args) : EmptyOf(method.ReturnType);
            // No out arguments are returned, so ref and out parameters are not filled.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private static object EmptyOf(Type type)
        {
            if (type == typeof(void))
            {
                return null;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                // For Task<T> the method recurses on T, so Task<Task<int>> yields a completed task
                // holding a completed task of 0.
                var value = EmptyOf(type.GetGenericArguments()[0]);
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()).Invoke(null, new[] { value });
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IObservable<>))
            {
                // Observable.Never is found by name among the parameterless overloads and made
                // generic over the element type, giving a stream that never emits or completes.
                return typeof(Observable).GetMethods().First(m => m.Name == nameof(Observable.Never) && m.GetParameters().Length == 0)
                    .MakeGenericMethod(type.GetGenericArguments()).Invoke(null, null);
            }

            // Value types get their default, such as 0 or false; reference types, strings and
            // interfaces included, get null.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
