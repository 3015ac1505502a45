using System;

namespace com.ibm.team.foundation.ui.dragdrop
{
    /// <summary>
    /// Whether an object takes part in a drag as what is dragged or where it is dropped.
    /// </summary>
    public enum DragObjectType
    {
        DRAG,
        DROP
    }

    /// <summary>
    /// The view that a dragged object comes from.
    /// </summary>
    public enum DragObjectSourceView
    {
        UNKNOWN,
        VIEW_WORKITEM
    }

    /// <summary>
    /// A repository item that is dragged between views: its item id, repository, description and
    /// number. It is put in the drag data; subclasses say which view it comes from.
    /// </summary>
    [Serializable]
    public class RTCDragObject
    {
        public RTCDragObject(string itemId, string repositoryURL, string description)
            : this(itemId, repositoryURL, description, 0, DragObjectType.DRAG)
        {
        }

        public RTCDragObject(string itemId, string repositoryURL, string description, int id)
            : this(itemId, repositoryURL, description, id, DragObjectType.DRAG)
        {
        }

        public RTCDragObject(string itemId, string repositoryURL, string description, int id, DragObjectType type)
        {
            ItemId = itemId;
            RepositoryURL = repositoryURL;
            Description = description;
            Id = id;
            Type = type;
            SourceView = DragObjectSourceView.UNKNOWN;
        }

        public string ItemId { get; private set; }

        public string RepositoryURL { get; private set; }

        public string Description { get; private set; }

        public int Id { get; private set; }

        public DragObjectType Type { get; private set; }

        public DragObjectSourceView SourceView { get; protected set; }
    }
}
