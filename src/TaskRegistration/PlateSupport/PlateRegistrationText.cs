using System;
using System.Windows.Markup;

namespace DeviceHighDriverLib.TaskRegistration.PlateSupport
{
    /// <summary>
    /// A PlateRegistrationRes string in XAML, {res:PlateRegistrationText Key}: the resource class
    /// is internal, which x:Static cannot read when the view loads.
    /// </summary>
    public class PlateRegistrationText : MarkupExtension
    {
        private readonly string _key;

        public PlateRegistrationText(string key)
        {
            _key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return PlateRegistrationRes.ResourceManager.GetString(_key, PlateRegistrationRes.Culture);
        }
    }
}
