/*
 * Supplies the "Jazz" category of properties for a resource by fetching one ResourcePropertiesDTO
 * and reading most visible properties from it. One of the Init overloads must run before any
 * DTO-backed property is read: either the extender-site overload, whose provider resolves the
 * path, or the direct-path overload. The DTO getter caches the bean, refetches after MarkDirty or
 * when the resolved path no longer matches, and throws when nothing could be fetched. The
 * finalizer tells the extender site to release the cookie.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.dtos;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.resources;
using EnvDTE;

namespace com.ibm.team.scm.ui.extender
{
	/// <summary>
	/// Extender presenting Jazz specific properties for Jazz frimware.
	/// </summary>
	[GuidAttribute("AAA2E731-D7E5-4f91-A7BF-2329A7DF4057")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class ResourceExtender : IResourceExtender
	{
		/// <summary>
		/// extenderCATID and extendeeObject are handed back to extenderProvider to resolve the
		/// resource path whenever no direct path was set.
		/// </summary>
		private String extenderCATID;
		private Object extendeeObject;
		private IExtenderSite extenderSite;
		/// <summary>
		/// Cookie issued by the extender site; a zero value means the finalizer sends no
		/// NotifyDelete.
		/// </summary>
		private int siteCookie;
		private ResourcePropertiesDTO dto;
		private ResourceExtenderProvider extenderProvider;
		/// <summary>
		/// Set by MarkDirty and by the UserProperties setter to force a refetch on the next DTO
		/// read; cleared at the end of every DTO read that does not throw.
		/// </summary>
		protected bool isDirty;
		/// <summary>
		/// Holds the out flag of the last fetch; while it is true and the extender is not dirty, an
		/// empty cache is not refetched.
		/// </summary>
		private bool isException;
		private string strFullPath;
		/// <summary>
		/// One dictionary is reused and refilled by every UserProperties read, so a caller holding
		/// an earlier result sees it change.
		/// </summary>
		private PropertyDictionary dictionary = new PropertyDictionary();

		public ResourceExtender() : base()
		{
			string methodContext = MethodBase.GetCurrentMethod().DeclaringType.FullName +
				"::" + MethodBase.GetCurrentMethod().Name;
			RTCTrace.Msg(TraceLevel.Verbose, "Entering " + methodContext);
			RTCTrace.Msg(TraceLevel.Verbose, "Leaving " + methodContext);
		}

		public void Init(String extenderCATID, Object extendeeObject, IExtenderSite ExtenderSite,
			int ExtenderCookie, ResourceExtenderProvider extenderProvider)
		{
			string methodContext = MethodBase.GetCurrentMethod().DeclaringType.FullName +
				"::" + MethodBase.GetCurrentMethod().Name;
			RTCTrace.Msg(TraceLevel.Verbose, "Entering " + methodContext + String.Format((" cookie 0x{0:X}"), ExtenderCookie));
			this.extenderCATID = extenderCATID;
			this.extendeeObject = extendeeObject;
			this.extenderSite = ExtenderSite;
			this.siteCookie = ExtenderCookie;
			this.extenderProvider = extenderProvider;
			RTCTrace.Msg(TraceLevel.Verbose, "Leaving " + methodContext);
		}

		/// <summary>
		/// A path set here takes precedence over the provider lookup, because DTO tries strFullPath
		/// first.
		/// </summary>
		public void Init(String strFullPath)
		{
			this.strFullPath = strFullPath;
		}

		public void MarkDirty()
		{
			isDirty = true;
		}

		/// <summary>
		/// Lazily fetches the extended object's property DTO bean.
		/// </summary>
		protected ResourcePropertiesDTO DTO
		{
			get
			{
				// The path is resolved on every read so that a change of the extended object is
				// noticed by the comparison further down.
				string path = strFullPath ?? extenderProvider.GetFullPath(extenderCATID, extendeeObject);

				if (dto == null)
				{
					// Equivalent to !isException || isDirty: after a failed fetch, the next
					// attempt happens only once the extender is marked dirty.
					if (!isException || (isException && isDirty))
					{
						dto = PropertiesGetSetter.GetPropertiesWithProgress(path, out isException);
					}
				}

				// When the fetch failed or was skipped, this throws with the unknown-value text as
				// its message, so any property getter that reads DTO can throw.
				if (dto == null)
				{
					throw new Exception(ScmUIResources.VALUE_UNKNOWN);
				}

				// If the property page point to a new resource (different than the input path)
				// then update the dto, but don't update isDirty, because it's for a different resource
				if (isDirty || !ResilientPath.Equals(path, dto.FullPath))
				{
					// The refetch passes the cached DTO's sandbox path together with the current
					// path; if it returns null, the older DTO stays cached. When the cache was
					// empty and the extender dirty, this runs right after the fetch at the top.
					ResourcePropertiesDTO updatedDto = PropertiesGetSetter.GetPropertiesWithProgress(dto.Path.SandboxPath, path, out isException);
					if (updatedDto != null)
					{
						dto = updatedDto;
					}
				}
				// Both flags are reset even when the refresh returned null, so the stale DTO is
				// served until the next MarkDirty or path change.
				isDirty = false;
				isException = false;

				return dto;
			}
		}

		//if extender is not destructed explicitly, destructor is called during
		//garbage collection process

		~ResourceExtender()
		{
			// Each step has its own empty catch so that a tracing failure neither skips
			// NotifyDelete nor lets an exception escape the finalizer.
			string methodContext = MethodBase.GetCurrentMethod().DeclaringType.FullName +
				"::" + MethodBase.GetCurrentMethod().Name;
			try { RTCTrace.Msg(TraceLevel.Verbose, "Entering " + methodContext); }
			catch { }
			try
			{
				if (extenderSite != null && siteCookie != 0)
				{
					extenderSite.NotifyDelete(siteCookie);
					RTCTrace.Msg(TraceLevel.Verbose, String.Format("Extender cookie deleted 0x{0:X}", siteCookie));
				}
			}
			catch { }
			try { RTCTrace.Msg(TraceLevel.Verbose, "Leaving " + methodContext); }
			catch { }
		}

		#region IResourceExtender Members

		/// <summary>
		/// Provider, LocationUri and WebUrl are hidden and return fixed unknown text without
		/// fetching the DTO.
		/// </summary>
		[Browsable(false)]
		[GlobalCategoryAttribute("Jazz")]
		public string Provider
		{
			get
			{
				return ScmUIResources.VALUE_UNKNOWN;
			}
		}

		[Browsable(false)]
		[GlobalCategoryAttribute("Jazz")]
		public string LocationUri
		{
			get
			{
				return ScmUIResources.VALUE_UNKNOWN;
			}
		}

		[Browsable(false)]
		[GlobalCategoryAttribute("Jazz")]
		public string WebUrl
		{
			get
			{
				return ScmUIResources.VALUE_UNKNOWN;
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("LOCAL_FULL_PATH_PROPERTY")]
		public string LocalFullPath
		{
			get
			{
				// Reads DTO.Path.RelativePath with no null check, unlike the Share-based
				// properties below.
				return DTO.Path.RelativePath.GetResourcePath();
			}
		}

		[Browsable(false)]
		[GlobalCategoryAttribute("Jazz")]
		public string RemotePath
		{
			get
			{
				if (DTO.RemotePath != null)
				{
					return DTO.RemotePath.GetResourcePath();
				}
				else
				{
					return ScmUIResources.VALUE_UNKNOWN;

				}
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("STATE_PROPERTY")]
		public string State
		{
			get
			{
				// States are collected in the order shared, local, remote; for example, Shared and
				// Remote true yields the two resource strings joined as "shared, remote"; with no
				// flag set the unknown text is returned.
				IList<String> states = new List<String>();

				if (DTO.Shared)
				{
					states.Add(ScmUIResources.STATE_SHARED);
				}

				if (DTO.Local)
				{
					states.Add(ScmUIResources.STATE_LOCAL);
				}

				if (DTO.Remote)
				{
					states.Add(ScmUIResources.STATE_REMOTE);
				}

				if (states.Count == 0)
				{
					return ScmUIResources.VALUE_UNKNOWN;
				}

				String[] result = new String[states.Count];
				states.CopyTo(result, 0);
				return string.Join(", ", result);
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("REPOSITORY_URI_PROPERTY")]
		public string RepositoryUri
		{
			get
			{
				// This and the following Share-based properties fall back to the unknown text when
				// the resource has no share.
				if (DTO.Share != null)
				{
					return DTO.Share.RepositoryURL;
				}
				else
				{
					return ScmUIResources.VALUE_UNKNOWN;
				}
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("SANDBOX_PROPERTY")]
		public string Sandbox
		{
			get
			{
				return DTO.Path.SandboxPath;
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("SHARE_ROOT_PROPERTY")]
		public string ShareRoot
		{
			get
			{
				if (DTO.Share != null)
				{
					return DTO.Share.Path.GetResourcePath();
				}
				else
				{
					return ScmUIResources.VALUE_UNKNOWN;
				}
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("REPOSITORY_WORKSPACE_PROPERTY")]
		public string RepositoryWorkspaceName
		{
			get
			{
				if (DTO.Share != null)
				{
					return DTO.Share.ContextName;
				}
				else
				{
					return ScmUIResources.VALUE_UNKNOWN;
				}
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("COMPONENT_PROPERTY")]
		public string ComponentName
		{
			get
			{
				if (DTO.Share != null)
				{
					return DTO.Share.ComponentName;
				}
				else
				{
					return ScmUIResources.VALUE_UNKNOWN;
				}
			}
		}

		/// <summary>
		/// Returns the user definable properties.
		/// </summary>
		/// <returns>PropertyDictionary</returns>
		[GlobalCategoryAttribute("Jazz")]
		[Editor(typeof(PropertyDictionaryEditor), typeof(UITypeEditor))]
		[GlobalDisplayNameAttribute("USER_PROPERTIES_TITLE")]
		public PropertyDictionary UserProperties
		{
			get
			{
				// Cleared before refilling so keys removed on the server do not linger; a key
				// repeated in the DTO keeps its last value.
				dictionary.Clear();

				com.ibm.team.scm.Property[] userProperties = DTO.UserProperties;

				if (userProperties != null)
				{
					foreach (com.ibm.team.scm.Property userProperty in userProperties)
					{
						dictionary[userProperty.Key] = userProperty.Value;
					}
				}

				return dictionary;
			}
			set
			{
				// Writes the new properties through the current DTO, then marks dirty so the next
				// read refetches instead of showing cached values.
				PropertiesGetSetter.ReplaceUserPropertiesWithProgress(DTO, value);
				MarkDirty();
			}
		}

		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("SHOW_UUIDS_PROPERTY")]
		public UUIDs ShowUUIDs
		{
			get
			{
				// A new UUIDs wrapper is built on every read over whatever DTO the getter returns
				// at that moment.
				return new UUIDs(DTO);
			}
		}
		#endregion

	}
}
