using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Pritebex.Toolkit
{
    /// <summary>
    /// Localized resources and packed images of the application.
    /// </summary>
    public interface IResourceLoader
    {
        CultureInfo CurrentCulture { get; set; }

        ResourceDictionary GetLocalizationResource(string id);

        FlowDirection FlowDirection { get; }

        ImageSource GetImage(string path);
    }
}
