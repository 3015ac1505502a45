namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// Relevance values of contributed menu items: within a menu group, the higher comes first.
    /// </summary>
    public static class Relevance
    {
        public const int HIGH = 100;

        public const int VERY_HIGH = 200;
    }
}
