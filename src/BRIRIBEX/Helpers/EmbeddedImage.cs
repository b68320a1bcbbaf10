/*
 * A XAML markup extension that turns ResourceId into an embedded-resource image source, or yields
 * null when the id is blank.
 */
using System;
using Xamarin.Forms.Xaml;

namespace BRIRIBEX.MarkupExtensions
{
    class EmbeddedImage: IMarkupExtension
    {
        public string ResourceId { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrWhiteSpace(ResourceId))
                return null;

            return Xamarin.Forms.ImageSource.FromResource(ResourceId, null);
        }
    }
}
