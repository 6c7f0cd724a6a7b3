/*
 * Loads localized XAML resource dictionaries and images from pack URIs. The static constructor
 * registers one instance as the IResourceLoader, and Current casts whatever the service locator
 * returns for that interface. Localization dictionaries are found at
 * "Resources/L10n/{id}.{culture}.xaml" and cached per id through weak references, so a dictionary
 * can be collected and is reloaded on the next request. When the file for the full culture name is
 * missing, the loader searches the compiled resources for a file with the same id and language and
 * switches the current culture to that match. FlowDirection reports right-to-left only for
 * languages in a fixed list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Pritebex.Toolkit;

namespace DirectConnect
{
    public class ResourceManager : IResourceLoader
    {
        #region Localization

        private const string DEFAULT_CULTURE_NAME = "en-US";
        private const string LOCALIZATION_FOLDER = "Resources/L10n/";
        private const string LOCALIZATION_FILE_TYPE = ".xaml";

        /// <summary>
        /// Keyed by id alone, so after CurrentCulture changes, a dictionary still alive in the
        /// cache is returned for the old culture.
        /// </summary>
        private readonly Dictionary<string, WeakReference> _l10nResources =
            new Dictionary<string, WeakReference>();

        private CultureInfo _cultureInfo;

        // ReSharper disable InconsistentNaming
        private static readonly string[] TwoLetterRightToLeftLanguages = new[]
                                                                             {
                                                                                 "ar"
                                                                             };
        // ReSharper restore InconsistentNaming

        static ResourceManager()
        {
            // A static constructor runs before the first access to any static member, including
            // Current, so the registration is in place before Current looks it up.
            var loader = new ResourceManager();
            Services.Register<IResourceLoader>(loader);
        }

        private ResourceManager()
        {
            // Clears cached culture data so the culture reflects the system settings at
            // construction time.
            CultureInfo.CurrentUICulture.ClearCachedData();
            CurrentCulture = CultureInfo.CurrentUICulture;
        }

        public static ResourceManager Current
        {
            get { return (ResourceManager)ServiceLocator.GetInstance<IResourceLoader>(); }
        }

        /// <summary>
        /// Resolves against the calling assembly as GetImage does; calling GetImage from here would
        /// make this assembly the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ImageSource GetCurrentImage(string path)
        {
            var image = new BitmapImage(Assembly.GetCallingAssembly().GetFullPackUri(path));
            // A frozen image is read-only and can be used from threads other than the one that
            // created it.
            image.Freeze();
            return image;
        }

        #endregion

        #region IResourceLoader members

        public CultureInfo CurrentCulture
        {
            get { return _cultureInfo; }
            set { _cultureInfo = value; }
        }

        public ResourceDictionary GetLocalizationResource(string id)
        {
            WeakReference reference;
            // Target is read once, so a collection after the check cannot turn the result null.
            object target = null;
            if (!_l10nResources.TryGetValue(id, out reference) || (target = reference.Target) == null)
            {
                var dictionary = LoadLocalizationResource(id);
                // On a miss or a collected entry, the freshly loaded dictionary replaces the cache
                // entry for this id.
                _l10nResources[id] = new WeakReference(dictionary);
                return dictionary;
            }

            return (ResourceDictionary)target;
        }

        public FlowDirection FlowDirection
        {
            get
            {
                var language = CurrentCulture != null
                                   ? CurrentCulture.TwoLetterISOLanguageName
                                   : null;
                // Array.Find returns null when no entry matches; with "ar" as the only entry,
                // "ar-SA" gives right-to-left and "en-US" gives left-to-right.
                if (language != null &&
                    Array.Find(TwoLetterRightToLeftLanguages, s => language == s) != null)
                {
                    return FlowDirection.RightToLeft;
                }
                return FlowDirection.LeftToRight;
            }
        }

        private ResourceDictionary LoadLocalizationResource(string id)
        {
            // The default culture name is used only when no culture is set.
            var name = CurrentCulture != null ? CurrentCulture.Name : DEFAULT_CULTURE_NAME;
            var dictionary = new ResourceDictionary();

            try
            {
                // Setting Source loads the file at once, so a missing file surfaces here as an
                // IOException.
                dictionary.Source = GetLocalizationResourceUri(id, name);
            }
            catch (IOException ex)
            {
                Logging.Warn(ex.ToString());

                // Try the language only, but ruled-out the country/region name
                var language = CurrentCulture.TwoLetterISOLanguageName;
                var smartName = GetCultureNameSmartly(id, language);

                // Example: "fr-CA" is missing but "fr-FR" is present, so the name found is "fr-FR"
                // and the load is retried. If the search returns the same name that just failed,
                // compared ignoring case, the original exception is rethrown.
                if (string.Compare(smartName, name, true) != 0)
                {
                    // Changes CurrentCulture for all later loads and for FlowDirection, not just
                    // for this id. An exception on the retry propagates to the caller.
                    CurrentCulture = new CultureInfo(smartName);
                    dictionary.Source = GetLocalizationResourceUri(id, smartName);
                }
                else
                {
                    throw;
                }
            }

            return dictionary;
        }

        private string GetCultureNameSmartly(string id, string language)
        {
            if (CurrentCulture == null)
            {
                return DEFAULT_CULTURE_NAME;
            }

            // The default will be DEFAULT_CULTURE_NAME if there's no match
            var cultureName = DEFAULT_CULTURE_NAME;

            var assembly = Application.ResourceAssembly;
            // Example prefix for id "Main" and language "fr": "Resources/L10n/Main.fr", matched
            // ignoring case against the compiled resource keys.
            var prefix = string.Format("{0}{1}.{2}", LOCALIZATION_FOLDER, id, language);
            var resourceName = assembly.GetName().Name + ".g.resources";
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new ResourceReader(stream))
            {
                // Takes the first matching entry in reader order; with no match, the result stays
                // the default culture name.
                var item = reader.OfType<DictionaryEntry>().Select(p =>
                                                                   new
                                                                       {
                                                                           pair = p,
                                                                           theme = (string)p.Key
                                                                       })
                    .Where(d => d.theme.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    .Select(d => d.theme.Substring(LOCALIZATION_FOLDER.Length))
                    .FirstOrDefault();

                if (item != null)
                {
                    // Strips the id, the dot and the file extension. Example: "Main.fr-FR.xaml"
                    // has length 15, startIndex is 5, and the length taken is 15 - 5 - 5 = 5,
                    // giving "fr-FR".
                    var startIndex = id.Length + 1;
                    cultureName = item.Substring(startIndex,
                                                item.Length - startIndex -
                                                LOCALIZATION_FILE_TYPE.Length);
                }
            }

            return cultureName;
        }

        private Uri GetLocalizationResourceUri(string id, string cultureName)
        {
            // Example: id "Main" with "en-US" gives "Resources/L10n/Main.en-US.xaml", resolved
            // against Application.ResourceAssembly.
            var path = string.Format("{0}{1}.{2}{3}", LOCALIZATION_FOLDER, id, cultureName,
                                     LOCALIZATION_FILE_TYPE);
            var assembly = Application.ResourceAssembly;
            var uri = assembly.GetFullPackUri(path);
            return uri;
        }


        public ImageSource GetImage(string path)
        {
            // The URI is resolved against the assembly that called this method.
            var assembly = Assembly.GetCallingAssembly();
            var sourceUri = assembly.GetFullPackUri(path);
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = sourceUri;
            image.EndInit();
            image.Freeze();
            return image;
        }
        #endregion

        private string GetWorkingDirectory()
        {
            var path = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.CodeBase.EndsWith(".exe"))
                .Select(assembly => Path.GetDirectoryName(assembly.CodeBase.Replace("file:///", "")))
                .FirstOrDefault();

            return path;
        }
    }
}
