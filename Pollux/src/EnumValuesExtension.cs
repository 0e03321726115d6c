/*
 * Supplies XAML with an array holding every value of an enum type, so a list or combo box can be
 * filled from the enum without code-behind.
 */
using System;
using System.Windows.Markup;

namespace Pollux
{
    [MarkupExtensionReturnType(typeof(Array))]
    public class EnumValuesExtension : MarkupExtension
    {
        public EnumValuesExtension()
        { 

        }
        public EnumValuesExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        [ConstructorArgument("enumType")]
        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {            
            // EnumType must be set to an enum type before this runs, through the constructor or
            // the property.
            return Enum.GetValues(EnumType);
        }
    }
}
