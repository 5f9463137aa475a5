/*
 * XAML markup extension that turns Source into an ImageSource loaded from an embedded resource in
 * this class's own assembly. [ContentProperty] lets the resource name be written as the
 * extension's only argument, and a null Source yields no image.
 */
using System;
using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace Presentation_App.MarkupExtension
{
    [ContentProperty(nameof(Source))]
    class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
