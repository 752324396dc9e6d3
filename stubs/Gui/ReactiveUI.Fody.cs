// Stand-in for the ReactiveUI.Fody package (not served here). It cannot weave: [Reactive] marks a
// property and does nothing more. ToPropertyEx sets the get-only property's backing field and
// raises its change through ReactiveUI. Used when the GUI is built off Windows; on Windows the
// real weaver builds the GUI.
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }

    public static class ObservableAsPropertyExtensions
    {
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(this IObservable<TRet> item, TObj source,
            Expression<Func<TObj, TRet>> property, bool deferSubscription = false, IScheduler scheduler = null)
            where TObj : ReactiveObject
        {
            var name = ((MemberExpression)property.Body).Member.Name;
            var field = typeof(TObj).GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
            return item.Do(value => field?.SetValue(source, value)).ToProperty(source, name, deferSubscription, scheduler);
        }
    }
}
