/*
 * Holds three identifier strings as constants and parses each once into a static Guid, so code can
 * use the string where a compile-time constant is required and the Guid value elsewhere.
 */
using System;

namespace com.ibm.team.build
{
    static class GuidList
    {
        public const string guidBuildPackagePkgString = "44aa4fef-b724-4cb3-a940-db1c0033e0d1";
        public const string guidBuildPackageCmdSetString = "850fb3a0-ced6-4036-a218-785b98a0fe3d";
        public const string guidToolWindowPersistanceString = "5b15e747-d4fa-45d4-a21a-60ceb6835278";

        public static readonly Guid guidBuildPackagePkg = new Guid(guidBuildPackagePkgString);
        public static readonly Guid guidBuildPackageCmdSet = new Guid(guidBuildPackageCmdSetString);
        public static readonly Guid guidToolWindowPersistance = new Guid(guidToolWindowPersistanceString);
    }
}
