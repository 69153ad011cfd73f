using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace JalleRio.Windows.Core.ViewModels
{
    public static class PropertyChangeObservableExtensions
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
    }
}
