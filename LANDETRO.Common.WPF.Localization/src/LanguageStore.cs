using System.Collections.Generic;

namespace LANDETRO.Common.WPF.Localization {
    /// <summary>
    /// In-memory texts of a <see cref="SimpleLocalizationDictionary"/>: maps a path to its entry.
    /// An unknown path raises <see cref="KeyNotFoundException"/>.
    /// </summary>
    public class LanguageStore : Dictionary<string, LanguageEntry> {
    }

    /// <summary>
    /// Maps a property of one path to its text.
    /// </summary>
    public class LanguageEntry : Dictionary<string, string> {
        /// <summary>
        /// Raises <see cref="KeyNotFoundException"/> when the property is not there.
        /// </summary>
        public string GetValueFor(string property) {
            return this[property];
        }
    }
}
