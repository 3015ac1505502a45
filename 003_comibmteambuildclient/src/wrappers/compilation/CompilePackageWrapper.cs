/*
 * Describes one compiled package: its name, error and warning counts, the ids of its sub packages
 * and wrappers for each of its sources. The constructor converts the raw CompileSource array
 * through ConvertToSourceWrappers, which in turn uses CompileProblemWrapper to convert each
 * source's errors and warnings.
 */
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.build.common.model;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.build.client.wrappers.compilation
{
    public class CompilePackageWrapper
    {
        public int ErrorCount { get; set; }

        // Number of warnings in this package
        public int WarningCount { get; set; }

        // Package name
        public string PackageName { get; set; }

        // List of sources in this package
        public List<CompileSourceWrapper> SourceWrappers { get; set; }

        // Contains the itemIds of the sub packages in the package.
        public List<string> SubCompilePackageIds { get; set; }



        public CompilePackageWrapper(int ErrorCount, int WarningCount, string PackageName, CompileSource[] Sources, List<string> SubCompilePackageIds)
        {
            this.ErrorCount = ErrorCount;
            this.WarningCount = WarningCount;
            this.PackageName = PackageName;
            this.SourceWrappers = ConvertToSourceWrappers(Sources);
            // The caller's list is stored, not copied, so later changes to it show here.
            this.SubCompilePackageIds = SubCompilePackageIds;
        }




        /// <summary>
        /// Retrieve the list of source wrappers from the given sources objects
        /// </summary>
        public static List<CompileSourceWrapper> ConvertToSourceWrappers(CompileSource[] Sources)
        {
            List<CompileSourceWrapper> SourceWrappers = new List<CompileSourceWrapper>();
            // A null array gives an empty list, so SourceWrappers is never null.
            if (Sources == null)
            {
                return SourceWrappers;
            }

            foreach (CompileSource source in Sources)
            {
                // Null error or warning arrays become empty lists, and the counts are taken from
                // the source as given, not checked against the list sizes.
                List<CompileProblemWrapper> ErrorsWrappers = CompileProblemWrapper.ConverttoProblemWrappers(source.Errors);
                List<CompileProblemWrapper> WarningsWrappers = CompileProblemWrapper.ConverttoProblemWrappers(source.Warnings);
                CompileSourceWrapper sourceWrapper = new CompileSourceWrapper(source.SourceName, source.ErrorCount, source.WarningCount, ErrorsWrappers, WarningsWrappers);
                SourceWrappers.Add(sourceWrapper);
            }
            return  SourceWrappers;
        }
    }
}
