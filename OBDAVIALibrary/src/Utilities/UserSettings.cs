using System;
using System.ComponentModel;
using System.Configuration;
using System.Reflection;

namespace OBDAVIA.Utilities
{
    /// <summary>
    /// Marks a user setting that is saved as soon as its value changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UserSettingSaveOnChangedAttribute : Attribute
    {
    }

    /// <summary>
    /// Base of the OBDAVIA parts' settings classes: application settings whose properties marked
    /// [UserSettingSaveOnChanged] are saved to the user's settings on every change.
    /// </summary>
    public abstract class UserSettings : ApplicationSettingsBase
    {
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            PropertyInfo property = GetType().GetProperty(e.PropertyName);
            if (property != null && property.IsDefined(typeof(UserSettingSaveOnChangedAttribute), true))
                Save();
        }
    }
}
