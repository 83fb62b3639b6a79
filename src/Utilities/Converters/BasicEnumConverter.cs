/*
 * Turns enum values into display text. The static helper creates a new converter of the given type
 * on each call and casts its result to string. The abstract converter looks the value up in the
 * table its subclass supplies, and falls back to the standard enum conversion for other values or
 * target types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Utilities.Converters
{
    /// <summary>
    /// An enum value's display text, through its converter.
    /// </summary>
    public static class BasicEnumConverter<TConverter, TEnum> where TConverter : TypeConverter, new()
    {
        public static string Convert(TEnum value)
        {
            return (string)new TConverter().ConvertTo(value, typeof(string));
        }
    }

    /// <summary>
    /// Converts an enum value, or its number, to its display text.
    /// </summary>
    public abstract class EnumTextConverter<TEnum> : EnumConverter where TEnum : struct
    {
        private readonly IDictionary<TEnum, string> _texts;

        protected EnumTextConverter(IDictionary<TEnum, string> texts)
            : base(typeof(TEnum))
        {
            _texts = texts;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string text;
            // Enum.ToObject accepts either the enum value or its number, so 2 and the member
            // numbered 2 find the same text; a number no member has still converts and just misses
            // the table.
            if (destinationType == typeof(string) && value != null
                && _texts.TryGetValue((TEnum)Enum.ToObject(typeof(TEnum), value), out text))
                return text;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
