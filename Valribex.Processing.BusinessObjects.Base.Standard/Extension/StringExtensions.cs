using System;
using System.ComponentModel;

namespace Valribex.Processing.BusinessObjects.Base.Standard.Extension
{
    public static class StringExtensions
    {
        /// <summary>
        /// Converts the text to T; text that does not convert, such as an empty string, gives default(T).
        /// </summary>
        public static T ToType<T>(this string value)
        {
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
