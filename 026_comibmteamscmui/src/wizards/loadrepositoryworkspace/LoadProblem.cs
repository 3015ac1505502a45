namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    /// <summary>
    /// Something that keeps a load from going ahead as asked: an out-of-sync folder, an
    /// overlapping load, a name that collides on disk.
    /// </summary>
    public class LoadProblem
    {
        public LoadProblem(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
