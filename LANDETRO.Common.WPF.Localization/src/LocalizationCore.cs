using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace LANDETRO.Common.WPF.Localization {
    /// <summary>
    /// Process-wide localization state: one dictionary per culture in a shared cache, and one
    /// active culture and dictionary held by the single Instance.
    /// </summary>
    public class LocalizationCore : INotifyPropertyChanged {
        public static readonly LocalizationCore Instance = new LocalizationCore();
        private static readonly Dictionary<CultureInfo, ILocalizationDictionary> DictionaryCache = new Dictionary<CultureInfo, ILocalizationDictionary>();
        private CultureInfo _currentCulture;
        private ILocalizationDictionary _currentDictionary;

        private LocalizationCore() { }

        /// <summary>
        /// A copy of the cache keys, so callers can enumerate it while dictionaries are still being
        /// registered.
        /// </summary>
        public static CultureInfo[] RegisteredCultures {
            get {
                return DictionaryCache.Keys.ToArray();
            }
        }

        public CultureInfo Culture {
            get {
                return _currentCulture;
            }
            // The culture must be registered first, or the cache lookup throws
            // KeyNotFoundException after the thread UI culture has already changed. "Dictionary"
            // is raised before "Culture", so Culture listeners already see the new dictionary.
            set {
                _currentCulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
                InternalSwitchDictionary(value);
                InvokePropertyChanged("Culture");
            }
        }

        public ILocalizationDictionary Dictionary {
            get {
                // Make sure the dictionary is loaded if it has not yet been loaded.
                if (_currentDictionary != null) {
                    return _currentDictionary;
                }

                // Only used while no dictionary has been chosen yet; after that the cached choice
                // wins even if the thread culture changes.
                var culture = Thread.CurrentThread.CurrentUICulture;

                // Try loading the correct dictionary.
                if (DictionaryCache.ContainsKey(culture)) {
                    _currentDictionary = DictionaryCache[culture];
                    return _currentDictionary;
                }
                else {
                    // In case we cannot find a dictionary for the correct culture
                    // try loading the first dictionary.
                    if (DictionaryCache.Any()) {
                        _currentDictionary = DictionaryCache.First().Value;
                        return _currentDictionary;
                    }
                    return null;
                }
            }
            set { }
        }

        /// <summary>
        /// Implementation of <see cref="INotifyPropertyChanged"/> interface.
        /// Used internally to propagate property changed events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registers a localization dictionary for the specified culture.
        /// When calling this method for a culture that has been registered before,
        /// the previously registered dictionary is replaced.
        /// </summary>
        /// <param name="cultureInfo">Culture to register <paramref name="dictionary"/> under.</param>
        /// <param name="dictionary">Dictionary to register under culture <paramref name="cultureInfo"/>.</param>
        public static void RegisterDictionary(CultureInfo cultureInfo, ILocalizationDictionary dictionary) {
            // Replacing the active culture's dictionary leaves the selected one in place until
            // SwitchDictionary or Culture runs again.
            DictionaryCache[cultureInfo] = dictionary;
        }

        /// <summary>
        /// Changes the current localization dictionary to the registered dictionary for <paramref name="targetCulture"/>.
        /// </summary>
        public static void SwitchDictionary(CultureInfo targetCulture) {
            // Unlike the Culture setter, this neither changes the thread UI culture nor raises
            // "Culture".
            Instance.InternalSwitchDictionary(targetCulture);
        }

        private void InternalSwitchDictionary(CultureInfo targetCulture) {
            lock (DictionaryCache) {
                _currentCulture = targetCulture;
                _currentDictionary = DictionaryCache[targetCulture];
            }
            InvokePropertyChanged("Dictionary");
        }

        protected void InvokePropertyChanged(string propertyName) {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null handler.
            var handler = PropertyChanged;
            if (handler == null) {
                return;
            }
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Utility method to get a dictionary for a certain culture directly from the repository.
        /// 
        /// It is advised to use the core dictionary and the SwitchDictionary method instead.
        /// This method should be used by programs that can switch languages on the fly and use a special 
        /// dictionary for each language (e.g. an options menu). This method should also be used by user controls.
        /// </summary>
        public static ILocalizationDictionary GetDictionary(string culture) {
            // Throws for a culture name the runtime does not know. Returns null for a known but
            // unregistered culture and never changes the active dictionary.
            var ci = new CultureInfo(culture);
            if (DictionaryCache.ContainsKey(ci))
            {
                return DictionaryCache[ci];
            }
            return null;
        }

        /// <summary>
        /// Utility method to get the current dictionary.
        /// 
        /// It is advised to use the core dictionary and the SwitchDictionary method instead.
        /// This method should be used by programs that can switch languages on the fly and use a special 
        /// dictionary for each language (e.g. an options menu). This method should also be used by user controls.
        /// </summary>
        public static ILocalizationDictionary GetCurrentDictionary() {
            return Instance.Dictionary;
        }
    }
}
