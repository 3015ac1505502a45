/*
 * Gathers one source file's name, error and warning counts and its lists of error and warning
 * wrappers.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.build.common.model;

namespace com.ibm.team.build.client.wrappers.compilation
{
    // Consolidates all the compile info related to a source.
    public class CompileSourceWrapper
    {
        public String FileName;
        public int ErrorCount;
        public int WarningCount;
        public List<CompileProblemWrapper> ErrorsWrappers;
        public List<CompileProblemWrapper> WarningsWrappers;

        public CompileSourceWrapper(String FileName, int ErrorCount, int WarningCount, List<CompileProblemWrapper> Errors, List<CompileProblemWrapper> Warnings)
        {
            this.FileName = FileName;
            this.ErrorCount = ErrorCount;
            this.WarningCount = WarningCount;
            // The given lists are copied into new ones, so later changes to the caller's lists do
            // not show here; a null list makes AddRange throw, which ConvertToSourceWrappers
            // avoids because ConverttoProblemWrappers always returns a list.
            this.ErrorsWrappers = new List<CompileProblemWrapper>();
            this.ErrorsWrappers.AddRange(Errors);
            this.WarningsWrappers = new List<CompileProblemWrapper>();
            this.WarningsWrappers.AddRange(Warnings);
        }
    }
}
