namespace com.ibm.team.foundation.dtos
{
    /// <summary>
    /// Marks a class whose public fields are the parameters of a REST call: the REST proxy
    /// sends each field under its own name.
    /// </summary>
    public interface IParameterWrapper
    {
    }
}
