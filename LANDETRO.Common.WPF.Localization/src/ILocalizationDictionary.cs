using System.Windows;

namespace LANDETRO.Common.WPF.Localization {
    /// <summary>
    /// A source of localized texts for one culture, registered with <see cref="LocalizationCore"/>.
    /// </summary>
    public interface ILocalizationDictionary {
        FlowDirection Flow { get; }

        string Translate(string path, string property);
    }
}
