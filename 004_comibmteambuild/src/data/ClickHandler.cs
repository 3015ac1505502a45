namespace com.ibm.team.build.data
{
    /// <summary>
    /// Delegate function that when called, performs some action.
    /// </summary>
    public delegate void ClickHandler();

    /// <summary>
    /// Delegate function that handles URL clicks.  This includes
    /// plain URL links and hyperlinks.
    /// </summary>
    /// <param name="obj"> This paramater depends on the type of the
    /// of the URL handler.  If it is a plain text URL link handler
    /// the custom URL information will be given.  
    /// If the hyperpath is a hyperlink then we expect a TreeViewItem instance.
    /// </param>
    public delegate void URLClickHandler(object obj);

    /// <summary>
    /// Types of URLs.
    /// </summary>
    public enum URLType { ContentURI, GeneralURI };
}
