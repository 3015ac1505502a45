/*
 * Keeps the line number and message of one compile problem and converts arrays of raw problems
 * into lists of these wrappers.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.build.common.model;


namespace com.ibm.team.build.client.wrappers.compilation
{
    //Collects all the important problem related info
    public class CompileProblemWrapper
    {
        public int LineNumber{get;set;}
        public string MessageText{get;set;}

        public CompileProblemWrapper(int LineNumber, string MessageText)
        {
            this.LineNumber = LineNumber;
            this.MessageText = MessageText;
        }


        //Convert a stream of Compile problems into a list of CompileProblem wrappers
        public static List<CompileProblemWrapper> ConverttoProblemWrappers(CompileProblem[] problems)
        {
            List<CompileProblemWrapper> ProblemWrappers = new List<CompileProblemWrapper>();
            // A null array yields an empty list; otherwise order is kept, so the third problem in
            // becomes the third wrapper out.
            if (problems == null)
            {
                return ProblemWrappers;
            }
            foreach (CompileProblem problem in problems)
            {
                CompileProblemWrapper wrap = new CompileProblemWrapper(problem.LineNumber, problem.MessageText);
                // Each problem gets its own new wrapper, so changing one does not touch the source
                // array.
                ProblemWrappers.Add(wrap);
            }
            return ProblemWrappers;
        }
    }
}
