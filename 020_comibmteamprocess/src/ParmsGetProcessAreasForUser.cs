/*
 * Parameter object pairing an item id with a user id.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetProcessAreasForUser : IParameterWrapper
    {
        public string itemId;
        public string userId;
    }
}
