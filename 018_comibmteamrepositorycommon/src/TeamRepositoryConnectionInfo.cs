/*
 * Holds the settings for connecting to one repository: its URI and name, the credentials for the
 * selected authentication type, login options, timeout and the proxy in use. The proxy starts as
 * the system proxy. Setting RepositoryURI asks that proxy which address serves the repository and,
 * when a different address comes back, enables the proxy and records its host and port.
 * SetProxyCredentials attaches credentials only once the proxy is enabled, so the URI must be set
 * first. Equals compares settings field by field, and DisplayName and ShortName build labels from
 * the name, user and URI.
 */
namespace com.ibm.team.repository.common {
    using System;
    using System.Net;

    public class TeamRepositoryConnectionInfo {
        /// <summary>
        /// Selects which credential fields Equals compares: user name and password, smart card
        /// alias, or certificate location and password.
        /// </summary>
        public enum AuthenticationType {
            USERNAME_PASSWORD,
            SMARTCARD,
            SSL_CERTIFICATE
        }

        /// <summary>
        /// Starts from the system proxy and username/password authentication; RepositoryURI stays
        /// null, so no proxy fields are set yet.
        /// </summary>
        public TeamRepositoryConnectionInfo() {
            OptionalProxy = WebRequest.GetSystemWebProxy();
            AuthType = AuthenticationType.USERNAME_PASSWORD;
        }

        /// <summary>
        /// Copies every connection field after this() has given the copy its own system proxy, then
        /// derives the proxy fields again from the copied URI. Proxy user and password are not
        /// copied, so SetProxyCredentials must be called again on the copy. A null or relative
        /// RepositoryURI in the source makes the Uri constructor throw.
        /// </summary>
        public TeamRepositoryConnectionInfo(TeamRepositoryConnectionInfo info)
            : this() {
            autoLogin = info.AutoLogin;
            connectionTimeout = info.ConnectionTimeout;
            name = info.Name;
            password = info.Password;
            repositoryURI = info.RepositoryURI;
            savePassword = info.SavePassword;
            userName = info.UserName;
            certificateLocation = info.certificateLocation;
            certificatePassword = info.certificatePassword;
            authType = info.authType;
            smartCardAlias = info.smartCardAlias;
            ProxyUri = OptionalProxy.GetProxy(new Uri(repositoryURI));
            if (!new Uri(repositoryURI).Equals(ProxyUri)) {
                IsProxyEnabled = true;
                ProxyPort = ProxyUri.Port;
                ProxyHost = ProxyUri.Host;
            }
        }

        /// <summary>
        /// Returns false at the first differing setting; info must not be null. Strings use ordinal
        /// Equals, and two nulls count as equal. Credential fields are checked only for this
        /// instance's AuthType. Neither AuthType itself nor the proxy properties are compared.
        /// </summary>
        public bool Equals(TeamRepositoryConnectionInfo info) {
            if (this.autoLogin != info.AutoLogin) {
                return(false);
            }
            if (this.connectionTimeout != info.ConnectionTimeout) {
                return(false);
            }
            if (this.savePassword != info.SavePassword) {
                return(false);
            }
            if(this.repositoryURI != null) {
                if(!this.repositoryURI.Equals(info.RepositoryURI)) {
                    return(false);
                }
            } else  if (info.repositoryURI != null) {
                return(false);
            }
            // Example: two USERNAME_PASSWORD instances differing only in password return false
            // here, while the same pair set to SMARTCARD with equal aliases compares equal.
            if(this.authType == AuthenticationType.USERNAME_PASSWORD) {
                if(this.userName != null) {
                    if(!this.userName.Equals(info.UserName)) {
                        return(false);
                    }
                } else if (info.userName != null) {
                    return(false);
                }
                if(this.password != null) {
                    if(!this.password.Equals(info.Password)) {
                        return(false);
                    }
                } else if (info.password != null) {
                    return(false);
                }
            }
            if(this.authType == AuthenticationType.SSL_CERTIFICATE) {
                if(this.CertificateLocation != null) {
                    if(!CertificateLocation.Equals(info.CertificateLocation)) {
                        return(false);
                    }
                } else if (info.CertificateLocation != null) {
                    return(false);
                }
                if(this.CertificatePassword != null) {
                    if(!CertificatePassword.Equals(info.CertificatePassword)) {
                        return(false);
                    }
                } else if (info.CertificatePassword != null) {
                    return(false);
                }
            }
            if(this.authType == AuthenticationType.SMARTCARD) {
                if(this.SmartCardAlias != null) {
                    if(!SmartCardAlias.Equals(info.SmartCardAlias)) {
                        return(false);
                    }
                } else if (info.SmartCardAlias != null) {
                    return(false);
                }
            }
            // Name is compared last, for every authentication type.
            if(this.name != null) {
                if(!this.name.Equals(info.Name)) {
                    return(false);
                }
            } else if (info.name != null) {
                return(false);
            }
            return(true);
        }
        public string UserName {
            get {
                return userName;
            }
            set {
                userName = value;
            }
        }

        public string CertificateLocation {
            get {
                return certificateLocation;
            }
            set {
                certificateLocation = value;
            }
        }

        public string SmartCardAlias {
            get {
                return smartCardAlias;
            }
            set {
                smartCardAlias = value;
            }
        }

        public string Password {
            get {
                return password;
            }
            set {
                password = value;
            }
        }

        public string CertificatePassword {
            get {
                return certificatePassword;
            }
            set {
                certificatePassword = value;
            }
        }

        public AuthenticationType AuthType {
            get {
                return authType;
            } 
            set {
                authType = value;
            }
        }

        public string RepositoryURI {
            get {
                return repositoryURI;
            }  set { 
                repositoryURI = value;
                // Every assignment reruns the proxy lookup, so the value must be an absolute URI;
                // null or a relative string makes the Uri constructor throw after repositoryURI
                // has already been stored.
                ProxyUri = OptionalProxy.GetProxy(new Uri(repositoryURI));
                // GetProxy hands back the destination itself when no proxy applies, so a different
                // URI means traffic goes through a proxy, whose host and port are then recorded.
                if (!new Uri(repositoryURI).Equals(ProxyUri)) {
                    IsProxyEnabled = true;
                    ProxyPort = ProxyUri.Port;
                    ProxyHost = ProxyUri.Host;
                }
            }
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }

        public bool AutoLogin {
            get {
                return autoLogin;
            }
            set {
                autoLogin = value;
            }
        }

        public bool SavePassword {
            get {
                return savePassword;
            }
            set {
                savePassword = value;
            }
        }

        public int ConnectionTimeout {
            get {
                return connectionTimeout;
            }
            set {
                connectionTimeout = value;
            }
        }

        /// <summary>
        /// Starts as the system proxy; SetProxyCredentials attaches its credentials to this object.
        /// </summary>
        public IWebProxy OptionalProxy { get; private set; }

        public string ProxyUser { get; private set; }

        public string ProxyPassword { get; private set; }

        /// <summary>
        /// Set by the RepositoryURI setter when a proxy applies; SetProxyCredentials does nothing
        /// while it is false.
        /// </summary>
        public bool IsProxyEnabled { get; set; }

        public string ProxyHost { get; private set; }

        /// <summary>
        /// Address returned by GetProxy for the repository URI; it equals that URI when no proxy
        /// applies.
        /// </summary>
        public Uri ProxyUri { get; private set; }

        public int ProxyPort { get; private set; }


        /// <summary>
        /// Stores the credentials on OptionalProxy and in ProxyUser and ProxyPassword only while
        /// IsProxyEnabled is true. Otherwise the call is silently ignored, so RepositoryURI or
        /// IsProxyEnabled must be set before calling.
        /// </summary>
        public void SetProxyCredentials(string userName, string password) {
            if (IsProxyEnabled) {
                OptionalProxy.Credentials = new NetworkCredential(userName, password);
                ProxyUser = userName;
                ProxyPassword = password;
            }
        }

        /**
         * A user readable representation of the Repository
         */
        public string DisplayName
        {
            // Falls back to RepositoryURI unless Name has non-whitespace text. With a usable Name
            // it yields user@Name, or the UnknownUser resource text in angle brackets when
            // UserName is empty or blank. Example: UserName u1 and Name Build give u1@Build, while
            // a Name of three spaces gives the URI.
            get
            {
                string displayName = RepositoryURI;
                if(!String.IsNullOrEmpty(Name) && Name.Trim().Length!=0)
                {
                    if (!String.IsNullOrEmpty(UserName) && UserName.Trim().Length != 0)
                        displayName = String.Format("{0}@{1}", UserName, Name);
                    else
                        displayName = String.Format("<{0}>@{1}", resources.RepositoryCommonResources.UnknownUser, name);
                }
                return displayName;
            }
        }

        /**
         * A user readable representation of th Repository, excluding the username
         */
        public string ShortName
        {
            // Uses the same fallback as DisplayName without the user part: a whitespace-only Name
            // yields RepositoryURI, which may still be null.
            get
            {
                string displayName = RepositoryURI;
                if (!String.IsNullOrEmpty(Name) && Name.Trim().Length != 0)
                {
                    displayName = Name;
                }
                return displayName;
            }
        }

        /// <summary>
        /// Backing fields. repositoryURI is assigned only by its setter and the copy constructor,
        /// and both recompute the proxy fields from it.
        /// </summary>
        string userName;
        string certificateLocation;
        string smartCardAlias;
        string password;
        string certificatePassword;
        AuthenticationType authType;
        string repositoryURI;
        string name;
        bool autoLogin;
        bool savePassword;
        int connectionTimeout;
    }
}
