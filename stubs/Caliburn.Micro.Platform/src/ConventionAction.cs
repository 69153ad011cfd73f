// Stand-in for the WPF platform part of Caliburn.Micro (not served here): the handler that calls a view model method when its element's convention event fires.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    internal sealed class ConventionAction
    {
        private readonly FrameworkElement source;
        private readonly FrameworkElement view;
        private readonly string methodName;

        private ConventionAction(FrameworkElement source, FrameworkElement view, string methodName)
        {
            this.source = source;
            this.view = view;
            this.methodName = methodName;
        }

        /// <summary>
        /// False when the element has no such event or its handler type takes no EventArgs.
        /// </summary>
        public static bool Attach(FrameworkElement source, FrameworkElement view, string methodName, string eventName)
        {
            var eventInfo = eventName == null ? null : source.GetType().GetEvent(eventName);
            if (eventInfo == null) return false;
            var action = new ConventionAction(source, view, methodName);
            var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, action, typeof(ConventionAction).GetMethod(nameof(Invoke)), false);
            if (handler == null) return false;
            eventInfo.AddEventHandler(source, handler);
            return true;
        }

        /// <summary>
        /// Calls the method on the view's current DataContext unless its "Can" guard is false; runs
        /// returned results.
        /// </summary>
        public void Invoke(object sender, EventArgs e)
        {
            var target = view.DataContext;
            var method = target?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => !m.IsSpecialName && string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase));
            if (method == null) return;
            if (ViewModelBinder.GetPropertyCaseInsensitive(target.GetType(), "Can" + method.Name)?.GetValue(target) is bool canExecute && !canExecute) return;

            var context = new ActionExecutionContext { Source = source, View = view };
            object result;
            try
            {
                result = method.Invoke(target, MessageBinder.DetermineParameters(context, method.GetParameters()));
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }

            var coroutineContext = new CoroutineExecutionContext { Source = source, View = view, Target = target };
            switch (result)
            {
                case IResult single:
                    Coroutine.BeginExecute(new List<IResult> { single }.GetEnumerator(), coroutineContext);
                    break;
                case IEnumerable<IResult> results:
                    Coroutine.BeginExecute(results.GetEnumerator(), coroutineContext);
                    break;
                case Task task:
                    Observe(task);
                    break;
            }
        }

        /// <summary>
        /// A failed task throws on the UI thread's context, like an async event handler.
        /// </summary>
        private static async void Observe(Task task)
        {
            await task;
        }
    }
}
