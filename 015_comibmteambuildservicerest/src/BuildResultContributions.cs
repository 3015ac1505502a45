using System;

namespace com.ibm.team.build.service.rest
{
using com.ibm.team.foundation.dtos;

/// <summary>
/// Request parameter holder; contributionsID stays null until a parameter sets it.
/// </summary>
public class BuildResultContributions : IParameterWrapper {

    public String contributionsID;

  public BuildResultContributions()
	{
	}


}
}
