// Stand-in for Prism (Prism.Forms): the parameters handed from page to page during navigation,
// and the result of a navigation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        /// <summary>
        /// The value stored under key, or null when there is none.
        /// </summary>
        object this[string key] { get; }

        T GetValue<T>(string key);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> valori = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>
        /// Reads a query such as "selectedTab=Biglietto&amp;a=b"; the values stay strings.
        /// </summary>
        internal NavigationParameters(string query)
        {
            foreach (var coppia in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parti = coppia.Split(new[] { '=' }, 2);
                Add(Uri.UnescapeDataString(parti[0]), parti.Length > 1 ? Uri.UnescapeDataString(parti[1]) : string.Empty);
            }
        }

        public object this[string key] => valori.FirstOrDefault(v => v.Key == key).Value;

        public void Add(string key, object value)
        {
            valori.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return valori.Any(v => v.Key == key);
        }

        /// <summary>
        /// The value under key as a T (converted when stored as another type, e.g. a string from
        /// the query); default(T) when the key is missing.
        /// </summary>
        public T GetValue<T>(string key)
        {
            var valore = this[key];
            if (valore == null)
                return default;
            if (valore is T tipizzato)
                return tipizzato;
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), valore.ToString());
            return (T)Convert.ChangeType(valore, typeof(T), CultureInfo.InvariantCulture);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => valori.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    internal class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }
}
