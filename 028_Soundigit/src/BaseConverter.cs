/*
 * Lets derived converters be used directly as XAML markup extensions, because ProvideValue returns
 * the converter instance itself.
 */
using System;
using System.Windows.Markup;

namespace Soundigit
{
    public abstract class BaseConverter : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
