/*
 * Base view model that fills properties marked with TranslationAttribute from the current locale
 * and raises PropertyChanged for every marked property whenever the language changes. The
 * constructor scans the concrete type once per type, compiles a setter for each keyed property,
 * applies translations immediately, then registers for LanguageChangedMessage. Dispose unregisters
 * from the messenger.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SelneTro.Translation
{
    public class TranslationViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Shared by all instances and keyed by the concrete runtime type, so reflection and
        /// expression compilation run once per derived class.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, List<TranslationProperty>> _typePropertyCache = new ConcurrentDictionary<Type, List<TranslationProperty>>();


        public TranslationViewModel()
        {
            FindTranslationAttribute();
            RegisterLanguageChangedMessage();
        }

        private void FindTranslationAttribute()
        {
            Type type = GetType();
            List<TranslationProperty> attributeProperty;
            // Two instances built at once may both scan; TryAdd keeps the first list, and the
            // other instance keeps its own equal copy.
            if (!_typePropertyCache.TryGetValue(type, out attributeProperty))
            {
                attributeProperty=new List<TranslationProperty>();
                foreach (var propertyInfo in type.GetProperties())
                {
                    TranslationAttribute propertyAttribute = propertyInfo.GetCustomAttribute<TranslationAttribute>();

                    if (propertyAttribute != null)
                    {
                        var translateProp = new TranslationProperty()
                        {
                            PropertyName = propertyInfo.Name
                        };

                        // Without a key the property gets no setter but is still notified on
                        // language change, so a getter that computes its text with _T refreshes.
                        if (!string.IsNullOrEmpty(propertyAttribute.Key))
                        {
                            translateProp.Key = propertyAttribute.Key;
                            var instanceParam = System.Linq.Expressions.Expression.Parameter(typeof(object), "instance");
                            var valueParam = System.Linq.Expressions.Expression.Parameter(typeof(string), "value");

                            var instance = System.Linq.Expressions.Expression.Convert(instanceParam, type);
                            // The setter must accept a string or building the call throws; private
                            // setters are included, and a property with no setter is left
                            // untouched.
                            var setMethod = propertyInfo.GetSetMethod(true);
                            if (setMethod != null)
                            {
                                var action = System.Linq.Expressions.Expression.Lambda<Action<object, string>>(
                                    System.Linq.Expressions.Expression.Call(instance, setMethod, valueParam), instanceParam,
                                    valueParam).Compile();

                                translateProp.Setter = action;
                            }
                        }

                        attributeProperty.Add(translateProp);
                    }
                }

                _typePropertyCache.TryAdd(type, attributeProperty);
            }

            _cachedProperty = attributeProperty;
            // Applies translations before registration; since the method is virtual, a derived
            // override runs here with a null message, before the derived constructor body.
            OnLanguageChanged(null);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Returns false and raises nothing when the value is equal under the default comparer.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value,[CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged<T>(Expression<System.Func<T>> propertyExpression)
        {
            var propertyName=PropertySupport.ExtractPropertyName(propertyExpression);
            OnPropertyChanged(propertyName);
        }

        private List<TranslationProperty> _cachedProperty = new List<TranslationProperty>();

        public virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// Unregistering stops the messenger from calling this instance; Dispose(bool) only records
        /// the disposed flag.
        /// </summary>
        public virtual void Dispose()
        {
            UnregisterLanguageChangedMessage();
            Dispose(true);
        }

        private void RegisterLanguageChangedMessage()
        {
            MVVMLight.Messaging.Messenger.Default.Register<LanguageChangedMessage>(this, "LanguageChangedMessage",
                OnLanguageChanged);
        }

        private void UnregisterLanguageChangedMessage()
        {
            MVVMLight.Messaging.Messenger.Default.Unregister<LanguageChangedMessage>(this,"LanguageChangedMessage");
        }

        /// <summary>
        /// Values are set first, so handlers of the change notifications read the new language.
        /// </summary>
        protected virtual void OnLanguageChanged(LanguageChangedMessage message)
        {
            UpdateTranslationPropertyValue();
            NotifyPropertyUI();
        }

        private void NotifyPropertyUI()
        {
            foreach (var translationProperty in _cachedProperty)
            {
                OnPropertyChanged(translationProperty.PropertyName);
            }
        }

        private void UpdateTranslationPropertyValue()
        {
            foreach (var translationProperty in _cachedProperty)
            {
                if (!string.IsNullOrEmpty(translationProperty.Key))
                {
                    // The setter receives the translated text, or the key itself when no
                    // translation exists.
                    translationProperty.Setter?.Invoke(this, translationProperty.Key._T());
                }
            }
        }
        #region IDisposable Support

        private bool disposedValue = false; // 要检测冗余调用

        #endregion
    }

    class TranslationProperty
    {
        public string PropertyName { get; set; }

        public string Key { get; set; }

        public Action<object, string> Setter { get; set; }
    }
}
