using System;
using com.ibm.team.filesystem.rest.client.resource;

namespace com.ibm.team.scm.ui.itemssources
{
    /// <summary>
    /// The file properties of a resource (executable, MIME type, line delimiter); all empty when
    /// the resource has none, as a folder.
    /// </summary>
    public class FilePropertyData
    {
        public FilePropertyData(FilePropertiesDTO dto)
        {
            if (dto != null)
            {
                Executable = dto.Executable;
                ContentType = dto.ContentType;
                LineDelimiter = dto.LineDelimiter;
            }
        }

        public bool Executable { get; private set; }

        public String ContentType { get; private set; }

        public String LineDelimiter { get; private set; }
    }

    /// <summary>
    /// The properties of a symbolic link: its target and its type (file or directory); empty for
    /// a resource that is no link.
    /// </summary>
    public class SymlinkPropertyData
    {
        public SymlinkPropertyData(SymlinkPropertiesDTO dto)
        {
            if (dto != null)
            {
                Target = dto.Target;
                Type = dto.Type;
            }
        }

        public String Target { get; private set; }

        public String Type { get; private set; }
    }
}
