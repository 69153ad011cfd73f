using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Caliburn.Micro;

namespace JalleRio.Windows.Common.Utils
{
    public static class PropertyChangeExtensions
    {
        /// <summary>
        /// The property's new value each time the source reports it changed (a change of all
        /// properties included); the current value is not emitted on subscription.
        /// </summary>
        public static IObservable<TProperty> OnPropertyChanges<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> property)
            where TSource : INotifyPropertyChanged
        {
            var propertyName = ((MemberExpression)property.Body).Member.Name;
            var getValue = property.Compile();
            return Observable
                .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => source.PropertyChanged += h, h => source.PropertyChanged -= h)
                .Where(change => string.IsNullOrEmpty(change.EventArgs.PropertyName) || change.EventArgs.PropertyName == propertyName)
                .Select(_ => getValue(source));
        }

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
