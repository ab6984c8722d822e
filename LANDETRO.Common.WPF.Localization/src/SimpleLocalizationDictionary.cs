/*
 * Serves translations from an in-memory LanguageStore that the caller fills through Store. A
 * lookup finds the entry by path and then takes its value for the given property.
 */
using System.Collections.Generic;
using System.Windows;

namespace LANDETRO.Common.WPF.Localization {
    public class SimpleLocalizationDictionary : ILocalizationDictionary {
        private readonly LanguageStore _store = new LanguageStore();

        public LanguageStore Store {
            get { return _store; }
        }

        #region ILocalizationDictionary Members

        public FlowDirection Flow { get; set; }

        public string Translate(string path, string property) {
            try {
                // A path missing from the store yields null instead of an exception.
                return Store[path].GetValueFor(property);
            }
            catch (KeyNotFoundException) {
                return null;
            }
        }

        #endregion

        public SimpleLocalizationDictionary() {
            Flow = FlowDirection.LeftToRight;
        }
    }
}
