/*
 * Maps a name to a type in this assembly whose namespace starts with a fixed prefix, after
 * trimming, lowercasing and appending "page": " Home " finds HomePage, otherwise null.
 */
using System;
using System.Linq;
using System.Reflection;

namespace LANVANIXViewer.Helpers
{
    internal sealed class NameToPageTypeConverter
    {
        private static readonly Type[] PageTypes = Assembly.GetExecutingAssembly().GetTypes()
            .Where(t => t.Namespace?.StartsWith("Wpf.Ui.Gallery.Views.Pages") ?? false).ToArray();

        public static Type? Convert(string pageName)
        {
            pageName = pageName.Trim().ToLower() + "page";
            return PageTypes.FirstOrDefault(singlePageType => singlePageType.Name.ToLower() == pageName);
        }
    }
}
