using System;
using System.Linq.Expressions;
using Caliburn.Micro;

namespace JalleRio.Windows.Common.Utils
{
    public static class PropertyChangeExtensions
    {
        /// <summary>
        /// Raises the target's change notification for the property each time the source emits;
        /// dispose the result to stop.
        /// </summary>
        public static IDisposable NotifyPropertyChanges<T, TProperty>(this IObservable<T> source, INotifyPropertyChangedEx target, Expression<Func<TProperty>> property)
        {
            var propertyName = ((MemberExpression)property.Body).Member.Name;
            return source.Subscribe(_ => target.NotifyOfPropertyChange(propertyName));
        }
    }
}
