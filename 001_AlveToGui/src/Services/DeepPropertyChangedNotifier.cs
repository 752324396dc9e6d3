/*
 * Relays property changes from a whole tree of objects through one DeepPropertyChanged event. When
 * a derived object's property value changes, the old value is unsubscribed and the new one
 * subscribed. Child notifiers are tracked directly, and observable lists of notifiers are tracked
 * both item by item and for adds and removes. currentListeners records, per property name, the
 * value currently subscribed, so the right object can be detached later. Properties marked
 * DeepIgnoreUpdate are neither tracked nor reported.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using ReactiveUI;

namespace AlveTo.Gui.Services
{
    /// <summary>
    /// Marks a property whose value is not subscribed to and whose own change notifications are not
    /// relayed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DeepIgnoreUpdate : Attribute
    {
    }

    public class DeepPropertyChangedNotifier : ReactiveObject
    {
        public event PropertyChangedEventHandler DeepPropertyChanged;

        /// <summary>
        /// Keyed by property name; it holds only non-null values that were actually passed to
        /// SubscribeToChildObject.
        /// </summary>
        private ConcurrentDictionary<string, object> currentListeners = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Runs before the derived constructor body, so it sees only values set by field
        /// initializers. Values assigned later are picked up only when their setter raises
        /// PropertyChanged.
        /// </summary>
        protected DeepPropertyChangedNotifier()
        {
            this.PropertyChanged += CurrentObjectPropertyChanged;
            PropertyInfo[] propertyInfos = GetType().GetProperties();
            foreach (var info in propertyInfos)
            {
                if (IsPropertyIgnored(info))
                    continue;
                // GetProperties returns public properties only; this also skips those whose getter
                // is private, i.e. ones that are public only through their setter.
                if (info.GetMethod.IsPrivate) continue;
                object currentObject = info.GetValue(this);
                SubscribeToChildObject(currentObject);
                if (currentObject != null)
                    currentListeners[info.Name] = currentObject;
            }
        }

        /// <summary>
        /// Runs the resubscribe-and-relay logic without raising PropertyChanged itself. This is
        /// useful when a value was replaced without notification.
        /// </summary>
        protected void EnforcePropertyChanged(string propertyName) => CurrentObjectPropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// A null property name (meaning "all properties") skips the resubscribe step and is only
        /// relayed.
        /// </summary>
        private void CurrentObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsPropertyIgnored(e.PropertyName))
                return;
            
            if (currentListeners.TryRemove(e.PropertyName, out object currentObject))
                UnsubscribeToChildObject(currentObject);

            if (e.PropertyName != null)
            {
                PropertyInfo info = GetType().GetProperty(e.PropertyName);
                object newObject = info?.GetValue(this);
                SubscribeToChildObject(newObject);
                if (newObject != null)
                    currentListeners[e.PropertyName] = newObject;
            }

            DeepPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.PropertyName));
        }

        /// <summary>
        /// Besides tracking added and removed items, it finds every readable property that holds
        /// this exact collection instance and reports each one's name, with this object as sender.
        /// </summary>
        private void CurrentObjectCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var old in e.OldItems)
                    UnsubscribeToChildObject(old);
            if (e.NewItems != null)
                foreach (var @new in e.NewItems)
                    SubscribeToChildObject(@new);

            var properties = GetType().GetProperties();
            foreach (var property in properties)
            {
                if (property.CanRead && property.GetValue(this) == sender)
                    DeepPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.Name));
            }
        }

        /// <summary>
        /// Keeps the child's sender, so a change deep in the tree reaches the top-level listener
        /// with the deepest object that changed as sender.
        /// </summary>
        private void ChildObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DeepPropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(e.PropertyName));
        }

        private void SubscribeToChildObject(object o)
        {
            if (o == null)
                return;
            
            if (o is DeepPropertyChangedNotifier notifier)
            {
                notifier.DeepPropertyChanged += ChildObjectPropertyChanged;
                return;
            }

            // Only collections that raise CollectionChanged and are lists of notifiers qualify;
            // any other value, including a plain object, is ignored.
            if (o is INotifyCollectionChanged && TryCastToCollection(o, out var list))
            {
                foreach (var @object in list)
                    SubscribeToChildObject(@object);

                ((INotifyCollectionChanged)o).CollectionChanged += CurrentObjectCollectionChanged;
            }
        }

        private void UnsubscribeToChildObject(object o)
        {
            if (o == null)
                return;

            if (o is DeepPropertyChangedNotifier notifier)
            {
                notifier.DeepPropertyChanged -= ChildObjectPropertyChanged;
                return;
            }

            if (o is INotifyCollectionChanged && TryCastToCollection(o, out var list))
            {
                foreach (var @object in list)
                    UnsubscribeToChildObject(@object);

                ((INotifyCollectionChanged)o).CollectionChanged -= CurrentObjectCollectionChanged;
            }
        }

        private bool IsPropertyIgnored(string propertyName)
        {
            if (propertyName == null) return false;
            return IsPropertyIgnored(GetType().GetProperty(propertyName));
        }

        private bool IsPropertyIgnored(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null) return false;
            return propertyInfo.GetCustomAttribute(typeof(DeepIgnoreUpdate)) != null;
        }

        /// <summary>
        /// Example: an ObservableCollection&lt;T&gt; with T derived from
        /// DeepPropertyChangedNotifier gives true and every item cast. A list of object gives false
        /// even if every item is a notifier.
        /// </summary>
        private bool TryCastToCollection(object value, out List<DeepPropertyChangedNotifier> castResult)
        {
            castResult = new List<DeepPropertyChangedNotifier>();

            if(value is IList list)
            {
                // The item type of the IList<T> it implements; a type derived from a closed generic
                // collection has no generic arguments of its own
                var genericType = value.GetType().GetInterface(typeof(IList<>).Name)?.GetGenericArguments()[0];
                if (genericType == null || !typeof(DeepPropertyChangedNotifier).IsAssignableFrom(genericType)) return false;

                foreach (var x in list)
                    castResult.Add((DeepPropertyChangedNotifier)x);

                return true;
            }

            return false;
        }
    }
}
