using System;
using System.Collections.Generic;
using System.Reflection;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.foundation.common.util
{
    /// <summary>
    /// Reads the parameters that a parameter wrapper carries: each public field, under its own
    /// name, in the order the class declares them.
    /// </summary>
    public static class ParameterWrapperUtil
    {
        /// <summary>
        /// The fields that hold a value; a null field is no parameter.
        /// </summary>
        public static IList<KeyValuePair<String, Object>> GetParameters(IParameterWrapper wrapper)
        {
            List<KeyValuePair<String, Object>> parameters = new List<KeyValuePair<String, Object>>();
            foreach (FieldInfo field in wrapper.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Object value = field.GetValue(wrapper);
                if (value != null)
                {
                    parameters.Add(new KeyValuePair<String, Object>(field.Name, value));
                }
            }
            return parameters;
        }
    }
}
