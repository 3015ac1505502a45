/*
 * Parameter object naming one item to archive: a uuid and an integer item type.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsArchiveProcessItem : IParameterWrapper
    {
        public string uuid;
        public int itemType;
    }
}
