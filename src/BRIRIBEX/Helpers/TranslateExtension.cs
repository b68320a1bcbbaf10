using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRIRIBEX.Helpers
{
    /// <summary>
    /// Translate extension.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "BRIRIBEX.Resources.AppResources";
        /// <summary>
        /// Built once on first use and shared by every TranslateExtension instance.
        /// </summary>
        private static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(
           () => new ResourceManager(ResourceId,
               typeof(TranslateExtension).GetTypeInfo().Assembly));

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }
        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="serviceProvider">Service provider.</param>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key gives an empty string rather than a lookup.
            if (Text == null)
                return "";

            // Read on each call, so a culture change applies only to values provided afterwards.
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;


            var translation = resmgr.Value.GetString(Text, ci);
            // GetString gives null when no resource set, including the fallback, holds the key.
            if (translation == null) {
                translation = Text; // returns the key, which gets displayed to the user
            }
           
            return translation;
        }
    }
}
