/*
 * Gathers the settings of one plan mode for a plan: identifiers, name, view, grouping, sorting and
 * bar mode, plus arrays of filter, column and color values.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class PlanModePostParams: IParameterWrapper
    {
        public String planId;
        public String sharedPlanModeId;
        public String id;
        public String name;
        public String viewModeId;
        public String groupProviderId;
        public String sortModeId;
        public String[] filterIds;
        public String barMode;
        public String[] columnIds;
        public String[] colors;
    }
}
