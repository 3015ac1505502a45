using System;

namespace com.ibm.team.scm
{
    /// <summary>
    /// A reference to a repository workspace or stream by its item id.
    /// </summary>
    public interface IWorkspaceHandle
    {
        String ItemId { get; }
    }

    /// <summary>
    /// A reference to a baseline by its item id.
    /// </summary>
    public interface IBaselineHandle
    {
        String ItemId { get; }
    }

    /// <summary>
    /// A reference to a component by its item id.
    /// </summary>
    public interface IComponentHandle
    {
        String ItemId { get; }
    }

    /// <summary>
    /// A reference to a versionable (file, folder or symbolic link) by its item id.
    /// </summary>
    public interface IVersionableHandle
    {
        String ItemId { get; }
    }

    /// <summary>
    /// A reference to a change set by its item id.
    /// </summary>
    public interface IChangeSetHandle
    {
        String ItemId { get; }
    }
}
