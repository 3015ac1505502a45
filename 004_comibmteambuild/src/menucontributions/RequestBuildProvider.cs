namespace com.ibm.team.build.menucontributions
{
    /// <summary>
    /// The build provider that the part which supplies the request build dialog and the rich
    /// editing of build properties registers (the SCM build part: workspace properties).
    /// </summary>
    public static class RequestBuildProvider
    {
        public static IBuildProviderInterface BuildProvider { get; set; }
    }
}
