using System;

namespace BraveTia
{
    public static class EnumUtils
    {
        /// <summary>
        /// Parses an enum member by name, ignoring case ("EASY" gives Easy); an unknown name throws.
        /// </summary>
        public static T ParseValue<T>(string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
