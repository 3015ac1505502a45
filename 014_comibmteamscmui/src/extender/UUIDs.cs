/*
 * Wraps one ResourcePropertiesDTO as an expandable nested property group showing its identifiers;
 * ToString returns an empty string so the collapsed row shows no text.
 */
using System;
using System.ComponentModel;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class UUIDs
	{
		private ResourcePropertiesDTO dto;

		public UUIDs(ResourcePropertiesDTO dto)
		{
			this.dto = dto;
		}

		[Browsable(false)]
		public String RepositoryID
		{
			get
			{
				// A repository id is looked up only for shared resources whose repository URL the
				// default client resolves; every other case gives the unknown text.
				if (dto.Shared)
				{
					com.ibm.team.repository.client.internalimpl.TeamRepositoryClient client =
						com.ibm.team.repository.client.internalimpl.TeamRepositoryClient.DefaultInstance;
					com.ibm.team.repository.common.ITeamRepository repository =
						client.GetTeamRepository(dto.Share.RepositoryURL);
					if (repository != null)
					{
						return repository.RepositoryId;
					}
				}
				return ScmUIResources.VALUE_UNKNOWN;
			}
		}

		[GlobalDisplayNameAttribute("ITEM_ID_PROPERTY")]
		public String ItemID
		{
			get
			{
				return dto.ItemId;
			}
		}

		[GlobalDisplayNameAttribute("STATE_ID_PROPERTY")]
		public String StateID
		{
			get
			{
				// A null StateId is shown as the NO_STATE text instead of being left blank.
				if (dto.StateId != null)
				{
					return dto.StateId;
				}
				else
				{
					return ScmUIResources.NO_STATE;
				}
			}
		}

		/// <summary>
		/// Override for suppressing ToString
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}
	}
}
