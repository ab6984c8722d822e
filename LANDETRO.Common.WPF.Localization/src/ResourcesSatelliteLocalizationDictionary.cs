/*
 * Translates keys by reading string entries straight from the embedded .resources streams of one
 * culture's satellite assembly. The assembly is loaded on the first Translate call; if it cannot
 * be loaded, the UI assembly itself is used instead. Strings that are found are cached per
 * instance, and a key that is not found is returned unchanged. DiscoverSatellites builds one
 * dictionary for each culture whose name matches a folder beside the UI assembly, while Create
 * builds one for a given culture. Culture and UiAssembly must be set before the first Translate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;

namespace LANDETRO.Common.WPF.Localization {
    public class ResourcesSatelliteLocalizationDictionary : ILocalizationDictionary {
        /// <summary>
        /// Holds only hits; a key that is not found is never stored, so each lookup for it rescans
        /// every resource stream.
        /// </summary>
        private readonly Dictionary<string, string> _cache = new Dictionary<string, string>();
        private Assembly _satelliteAssembly;

        public CultureInfo Culture { get; set; }
        public Assembly UiAssembly { get; set; }

        public FlowDirection Flow {
            get {
                // Reads Culture directly, so Culture must be set before Flow is read.
                return Culture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
        }

        public string Translate(string path, string property) {
            if (_satelliteAssembly == null) {
                var assembly = LoadSatellite();
                // Keeps only the first assembly stored; when two threads race, the later thread's
                // loaded assembly is discarded.
                Interlocked.CompareExchange(ref _satelliteAssembly, assembly, null);
            }

            // For example, path "MainWindow" and property "Title" give "MainWindow_Title"; a null
            // property uses the path alone.
            var key = property != null ? string.Format("{0}_{1}", path, property) : path;
            if (_cache.ContainsKey(key)) {
                return _cache[key];
            }

            var manifestResourceNames = _satelliteAssembly.GetManifestResourceNames();
            foreach (var manifestResourceName in manifestResourceNames) {
                using (var manifestResourceStream = _satelliteAssembly.GetManifestResourceStream(manifestResourceName)) {
                    if (manifestResourceStream == null) {
                        continue;
                    }

                    ResourceReader resourceReader = null;
                    try {
                        resourceReader = new ResourceReader(manifestResourceStream);
                    }
                    catch (Exception) {
                        // The file exists but could not
                        // be opened as a resource file.
                        continue;
                    }

                    string type;
                    byte[] resourceResultValue = null;
                    try {
                        // Throws when the key is absent from this particular resource file, so the
                        // search moves on to the next stream.
                        resourceReader.GetResourceData(key, out type, out resourceResultValue);
                    }
                    catch (Exception) {
                        // The resource was not found.
                        resourceResultValue = null;
                    }

                    if (resourceResultValue == null) {
                        continue;
                    }

                    // The stored string data starts with its length as a 7-bit encoded integer,
                    // one byte or more.
                    var result = new BinaryReader(new MemoryStream(resourceResultValue), Encoding.UTF8).ReadString();
                    _cache[key] = result;
                    return result;
                }
            }
            // Falls back to the composed key itself, so the UI shows the key in place of missing
            // text.
            return key;
        }

        private Assembly LoadSatellite() {
            try {
                // Any exception falls back to UiAssembly, so Translate then reads the neutral
                // resources.
                return UiAssembly.GetSatelliteAssembly(Culture);
            }
            catch (FileNotFoundException) {
                // Fall back to UiAssembly, in case the satellite isn't available.
                // This way we can still fall back to the assembly's native language.
                return UiAssembly;
            }
            catch {
                return UiAssembly;
            }
        }

        public static IEnumerable<ResourcesSatelliteLocalizationDictionary> DiscoverSatellites() {
            return DiscoverSatellites(Assembly.GetCallingAssembly());
        }

        public static IEnumerable<ResourcesSatelliteLocalizationDictionary> DiscoverSatellites(Assembly uiAssembly) {
            var location = Path.GetDirectoryName(uiAssembly.Location);
            if(location == null) {
                throw new Exception("Unable to determine available localizations automatically.");
            }

            // Excluding the invariant culture matters because its name is empty, and
            // Path.Combine(location, "") is the assembly folder itself, which always exists.
            var cultures = from culture in CultureInfo.GetCultures(CultureTypes.AllCultures)
                           where Directory.Exists(Path.Combine(location, culture.Name))
                           where !culture.Equals(CultureInfo.InvariantCulture)
                           select culture;
            // ToList builds the instances once, so enumerating the result repeatedly returns the
            // same objects.
            return cultures.Select(culture => new ResourcesSatelliteLocalizationDictionary {
                UiAssembly = uiAssembly,
                Culture = culture
            }).ToList();
        }

        public static ResourcesSatelliteLocalizationDictionary Create(Assembly uiAssembly, CultureInfo culture) {
            return new ResourcesSatelliteLocalizationDictionary {
                UiAssembly = uiAssembly,
                Culture = culture
            };
        }
    }
}
