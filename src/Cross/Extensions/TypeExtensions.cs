using System;
using System.Collections.Generic;
using System.Reflection;

namespace Cross.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Returns the values of the public static fields (constants included) of type T declared by type
        /// </summary>
        public static List<T> GetAllStaticFields<T>(this Type type)
        {
            List<T> values = new List<T>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.FieldType == typeof(T))
                {
                    values.Add((T)field.GetValue(null));
                }
            }

            return values;
        }
    }
}
