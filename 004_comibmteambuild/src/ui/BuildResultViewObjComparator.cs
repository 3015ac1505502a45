/*
 * Orders build result view objects by ascending StartTime. If a comparison throws, the exception
 * is traced as a warning and the pair counts as equal.
 */
using System;
using System.Diagnostics;
using com.ibm.team.build.data;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.build.ui
{
    internal class BuildResultViewObjComparator : System.Collections.Generic.IComparer<BuildResultViewObject>
    {
        public int Compare(BuildResultViewObject x, BuildResultViewObject y)
        {
            try
            {
                if (x.StartTime == y.StartTime) return 0;
                else 
                 if (x.StartTime > y.StartTime) return 1;
                 return -1;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, e);
                // Returning 0 lets a sort continue, but the failed pair may end up in either
                // order.
                return 0;
            }

        }
    }    
}
