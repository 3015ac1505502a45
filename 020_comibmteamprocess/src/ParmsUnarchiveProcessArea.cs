/*
 * Parameter object naming one process area to unarchive: a uuid and an integer item type.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsUnarchiveProcessArea : IParameterWrapper
    {
        public string uuid;
        public int itemType;
    }
}
