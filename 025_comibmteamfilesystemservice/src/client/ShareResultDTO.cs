using System;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.scm;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// What a share created: the workspace and component the folders are shared in, and the shares.
    /// </summary>
    public class ShareResultDTO
    {
        public Workspace Workspace { get; set; }
        public Component Component { get; set; }
        public ShareDTO[] Shares { get; set; }
    }
}
