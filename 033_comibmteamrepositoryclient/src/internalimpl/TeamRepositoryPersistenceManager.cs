/*
 * Saves and restores repository connection settings as preference entries of kind "repository",
 * each keyed by its repository URI, in a preferences file ("repository.prefs" unless another name
 * is given). Loading parses each entry into connection info, decrypts any saved secret, and asks
 * the owning TeamRepositoryClient to build a shared repository from it. Storing writes the same
 * keys back. Which keys are read or written depends on the authentication type. Every method that
 * changes entries calls Save after its change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.foundation.core.encryption;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.repository.client.internalimpl
{
	public class TeamRepositoryPersistenceManager
	{
		/// <summary>
		/// The keys below name the attributes of one repository entry. Loading and storing must use
		/// the same keys, or stored values are not found on reload.
		/// </summary>
		private String DEFAULT_REPOSITORY_PREFS = "repository.prefs";
		private String REPOSITORY = "repository";
		private String SAVEPASSWORD = "savepassword";
		private String AUTOLOGIN = "autologin";
		private String CONNECTIONTIMEOUT = "connectiontimeout";
		private String NAME = "name";
		private String PASSWORD = "password";
		private String USERNAME = "username";
		private String UUID = "uuid";
		private String AUTHTYPE = "authtype";
		private String CERTIFICATE_LOCATION = "certificatelocation";
		private String CERTIFICATE_PASSWORD = "certificatepassword";
		private String SMARTCARDALIAS = "smartcardalias";

		private String fileName;
		/// <summary>
		/// Loaded for fileName at construction; every read and write in this class goes through it.
		/// </summary>
		UserPreferences repositoryPreferences;
		TeamRepositoryClient repositoryClient;

		/// <summary>
		/// Internal entry point that uses the default file name.
		/// </summary>
		internal TeamRepositoryPersistenceManager(TeamRepositoryClient client)
		{
			fileName = DEFAULT_REPOSITORY_PREFS;
			repositoryClient = client;
			InitializePreferences(fileName);
		}

		private void InitializePreferences(string fileName)
		{
			repositoryPreferences = UserPreferences.GetCurrentPreferences(fileName);;
		}

		public TeamRepositoryPersistenceManager(String fileName, TeamRepositoryClient client) {
			this.fileName = fileName;
			repositoryClient = client;
			InitializePreferences(fileName);
		}

		/// <summary>
		/// Builds one shared repository per stored entry, in stored order. An entry is logged as a
		/// warning and skipped when a boolean or integer attribute has bad text (FormatException),
		/// is missing (null gives an ArgumentException), or is out of range (OverflowException).
		/// One bad entry therefore does not stop the rest, while any other exception propagates.
		/// </summary>
		internal ITeamRepository[] LoadRepositoriesFromPreferences()
		{
			UserPreference[] prefs = repositoryPreferences.GetPreferences(REPOSITORY);
			// Capacity is the entry count; the result is shorter when entries are skipped.
			List<ITeamRepository> repoList = new List<ITeamRepository>(prefs.Length);
			for (int i = 0; i < prefs.Length; i++)
			{
				try
				{
					TeamRepositoryConnectionInfo connectionInfo = new TeamRepositoryConnectionInfo();
					connectionInfo.AutoLogin = bool.Parse(prefs[i].Get(AUTOLOGIN));
					connectionInfo.SavePassword = bool.Parse(prefs[i].Get(SAVEPASSWORD));
					connectionInfo.ConnectionTimeout = int.Parse(prefs[i].Get(CONNECTIONTIMEOUT));
					connectionInfo.Name = prefs[i].Get(NAME);

					String authAttribute = prefs[i].Get(AUTHTYPE);
					if (authAttribute != null)
					{
						// Holds the enum's integer as written by StoreRepository: for example "1"
						// parses to 1 and is cast back.
						connectionInfo.AuthType = (TeamRepositoryConnectionInfo.AuthenticationType)int.Parse(authAttribute);
					}
					else
					{
						//backwards compatibility where we did not persist an authentication type
						connectionInfo.AuthType = TeamRepositoryConnectionInfo.AuthenticationType.USERNAME_PASSWORD;
					}
					if (connectionInfo.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.USERNAME_PASSWORD)
					{
						// A secret is stored, encrypted, only when saving passwords was on, so it
						// is decrypted only then.
						if (connectionInfo.SavePassword)
						{
							connectionInfo.Password = DataEncryption.DecryptRijndael(prefs[i].Get(PASSWORD));
						}
						connectionInfo.UserName = prefs[i].Get(USERNAME);
					}
					else if (connectionInfo.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.SSL_CERTIFICATE)
					{
						if (connectionInfo.SavePassword)
						{
							connectionInfo.CertificatePassword = DataEncryption.DecryptRijndael(prefs[i].Get(CERTIFICATE_PASSWORD));
						}
						connectionInfo.CertificateLocation = prefs[i].Get(CERTIFICATE_LOCATION);
						String username = prefs[i].Get(USERNAME);
						// For certificate and smart card entries the user name is optional and
						// stays unset when empty.
						if (!String.IsNullOrEmpty(username))
						{
							connectionInfo.UserName = username;
						}
					}
					else if (connectionInfo.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.SMARTCARD)
					{
						if (connectionInfo.SavePassword)
						{
							connectionInfo.SmartCardAlias = DataEncryption.DecryptRijndael(prefs[i].Get(SMARTCARDALIAS));
						}
						String username = prefs[i].Get(USERNAME);
						if (!String.IsNullOrEmpty(username)) {
							connectionInfo.UserName = username;
						}
					}
					// The entry id is the repository URI, the same key StoreRepository and
					// RemoveRepository use.
					connectionInfo.RepositoryURI = prefs[i].Id;
					String uuid = prefs[i].Get(UUID);
					// An entry saved before the repository id was known has no uuid and gets
					// TeamRepository.UNKNOWN_UUID instead.
					if (uuid == null) {
						uuid = TeamRepository.UNKNOWN_UUID;
					}
					ITeamRepository repo = repositoryClient.CreateSharedTeamRepositoryFromPreferences(uuid, connectionInfo);
					repoList.Add(repo);
				}
				catch (FormatException e)
				{
					RTCTrace.Msg(TraceLevel.Warning, String.Format("Could not restore repository {0}: {1}", prefs[i].Id, e));
				}
				catch (ArgumentException e)
				{
					RTCTrace.Msg(TraceLevel.Warning, String.Format("Could not restore repository {0}: {1}", prefs[i].Id, e));
				}
				catch (OverflowException e)
				{
					RTCTrace.Msg(TraceLevel.Warning, String.Format("Could not restore repository {0}: {1}", prefs[i].Id, e));
				}
			}
			return repoList.ToArray();
		}

		/// <summary>
		/// The entry for this URI must exist and hold a parsable boolean, because no error is
		/// caught here; GetAutoLogin has the same precondition.
		/// </summary>
		public bool GetSavePassword(String repositoryURI)
		{
			UserPreference pref = repositoryPreferences.GetPreferences(REPOSITORY, repositoryURI);
			return Boolean.Parse(pref.Get(SAVEPASSWORD));
		}

		public bool GetAutoLogin(String repositoryURI)
		{
			UserPreference pref = repositoryPreferences.GetPreferences(REPOSITORY, repositoryURI);
			return bool.Parse(pref.Get(AUTOLOGIN));
		}

		/// <summary>
		/// Creates the entry for the repository's URI if it is absent, otherwise overwrites its
		/// attributes, then records and saves it. Example: a username/password connection with
		/// SavePassword false passes null for the password key instead of a saved value.
		/// </summary>
		public void StoreRepository(ITeamRepository repository)
		{
			TeamRepositoryConnectionInfo connectionInfo = repository.ConnectionInfo;
			UserPreference pref = repositoryPreferences.GetPreferences(REPOSITORY, connectionInfo.RepositoryURI);
			bool add = pref == null; 
			if (add)
			{
				pref = new UserPreference(REPOSITORY, connectionInfo.RepositoryURI);
			}
			pref.Put(AUTOLOGIN, connectionInfo.AutoLogin.ToString());
			pref.Put(SAVEPASSWORD, connectionInfo.SavePassword.ToString());
			pref.Put(CONNECTIONTIMEOUT, connectionInfo.ConnectionTimeout.ToString());
			pref.Put(NAME, connectionInfo.Name);
			// Written as the enum's integer so the loader can int.Parse it back.
			pref.Put(AUTHTYPE, ((int)connectionInfo.AuthType).ToString("d"));

			if (connectionInfo.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.USERNAME_PASSWORD)
			{
				if (connectionInfo.SavePassword)
				{
					String encryption = DataEncryption.EncryptRijndael(connectionInfo.Password);
					// When encryption yields null the key is not written, so the entry keeps
					// whatever value it held before.
					if (encryption != null)
					{
						pref.Put(PASSWORD, encryption);
					}
				}
				else
				{
					pref.Put(PASSWORD, null);
				}
				pref.Put(USERNAME, connectionInfo.UserName);
			}
			else if (connectionInfo.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.SSL_CERTIFICATE)
			{
				if (connectionInfo.SavePassword)
				{
					String encryption = DataEncryption.EncryptRijndael(connectionInfo.CertificatePassword);
					if (encryption != null)
					{
						pref.Put(CERTIFICATE_PASSWORD, encryption);
					}
				}
				else
				{
					pref.Put(CERTIFICATE_PASSWORD, null);
				}
				pref.Put(CERTIFICATE_LOCATION, connectionInfo.CertificateLocation);
				if (!String.IsNullOrEmpty(connectionInfo.UserName))
				{
					pref.Put(USERNAME, connectionInfo.UserName);
				}
			}
			else if (connectionInfo.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.SMARTCARD)
			{
				if (connectionInfo.SavePassword)
				{
					String encryption = DataEncryption.EncryptRijndael(connectionInfo.SmartCardAlias);
					if (encryption != null)
					{
						pref.Put(SMARTCARDALIAS, encryption);
					}
				}
				if (!String.IsNullOrEmpty(connectionInfo.UserName))
				{
					pref.Put(USERNAME, connectionInfo.UserName);
				}
			}
			// The uuid is written only once the repository id is known; until then loading uses
			// UNKNOWN_UUID.
			if (!String.IsNullOrEmpty(repository.RepositoryId))
			{
				pref.Put(UUID, repository.RepositoryId);
			}

			// UpdatePreference records the entry in the loaded preferences, then Save writes them
			// to the file.
			repositoryPreferences.UpdatePreference(pref);
			repositoryPreferences.Save();
		}

		/// <summary>
		/// Removes the entry keyed by the repository's URI and saves right away.
		/// </summary>
		public void RemoveRepository(ITeamRepository repository)
		{
			TeamRepositoryConnectionInfo connectionInfo = repository.ConnectionInfo;
			repositoryPreferences.RemovePreference(REPOSITORY, connectionInfo.RepositoryURI);
			repositoryPreferences.Save();
		}

		/// <summary>
		/// Calls DeletePreferences on the loaded preferences and then saves the result.
		/// </summary>
		public void DeletePreferences()
		{
			repositoryPreferences.DeletePreferences();
			repositoryPreferences.Save();
		}
	}
}
