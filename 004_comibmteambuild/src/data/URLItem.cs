namespace com.ibm.team.build.data
{
    /// <summary>
    /// A link of a list in the build result editor: its text, its URL and, for a link that does
    /// more than open its URL, the handler that a click runs instead.
    /// </summary>
    public class URLItem
    {
        public URLItem(string name, string url, URLClickHandler handler, URLType type)
        {
            Name = name;
            URL = url;
            Handler = handler;
            Type = type;
        }

        public string Name { get; private set; }

        public string URL { get; private set; }

        public URLClickHandler Handler { get; private set; }

        public URLType Type { get; private set; }
    }
}
