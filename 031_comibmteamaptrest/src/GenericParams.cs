/*
 * Wraps one string field, named jsonValue, as a parameter object.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class GenericParams: IParameterWrapper
    {
        public String jsonValue;
    }
}
