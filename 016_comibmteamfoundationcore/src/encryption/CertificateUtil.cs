/*
 * Reads X509 certificates either from a password-protected file or from a Windows certificate
 * store, where entries are matched by their friendly name, and wraps them in CertificateWrapper so
 * a UI list can show each alias. Store reads open the store read-only and close it in a finally
 * block on every path. Failures are traced at Error level through RTCTrace. The single-certificate
 * lookups rethrow them as CertificateNotFoundException, while the listing method returns null
 * instead. GetPersonalAliasesFromStore builds on that listing and turns its null into an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.resources;

namespace com.ibm.team.foundation.core.encryption {
    /// <summary>
    /// Helper methods for reading X509 certificates from files and certificate stores.
    /// </summary>
    public static class CertificateUtil
    {
        /// <summary>
        /// Used to extract the cert information based on the alias and file location.
        /// </summary>
        /// <exception cref="CertificateNotFoundException">if reading from certificate file couldn't be done</exception>
        public static X509Certificate2 GetCertificate(String filepath, String password) {
            try
            {
                // Any CryptographicException from loading the file is reported as
                // CertificateNotFoundException, carrying the resource text followed by the
                // original message; the original exception itself is not attached as an inner
                // exception.
                return new X509Certificate2(filepath, password);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                string errorString =
                    string.Format("{0}. {1}", CoreResources.ErrorReadingFromCertFile, e.Message);

                // RTCTrace.Msg writes Error-level messages whatever the trace switch levels are,
                // so this failure always reaches the trace log before the throw.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, errorString);
                throw new CertificateNotFoundException(errorString);
            }

        }

        /// <summary>
        /// Convenience method to get x509certificate2 from "my" personal certificate store
        /// </summary>
        public static X509Certificate2 GetCertificateFromPersonalStore(String alias) {
            return GetCertificateFromStore(StoreName.My, StoreLocation.CurrentUser, alias);
        }


        /// <summary>
        /// Returns the first certificate in the given store whose friendly name matches alias, or
        /// null when none does; errors while opening or reading the store are rethrown as
        /// CertificateNotFoundException.
        /// </summary>
        public static X509Certificate2 GetCertificateFromStore(StoreName storeName, StoreLocation loc, String alias) {
            X509Store certificateStore = new X509Store(storeName,
                                                       loc);
            try
            {
                certificateStore.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 certificate in certificateStore.Certificates) {
                    // The comparison is exact and case-sensitive, so the alias "Work" does not
                    // match a certificate named "work"; a null alias matches nothing, and the
                    // method then returns null.
                    if (certificate.FriendlyName.Equals(alias)) {
                        // Returning from inside the try still runs the finally block, so the store
                        // is closed before the caller receives the certificate.
                        return certificate;
                    }
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                string errorString =
                    string.Format("{0}. {1}", CoreResources.ErrorReadingFromCertStore, e.Message);

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, errorString);
                throw new CertificateNotFoundException(errorString);
            }
            catch (System.Security.SecurityException s)
            {
                string errorString =
                    string.Format("{0}. {1}", CoreResources.ErrorReadingFromCertStore, s.Message);

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, errorString);
                throw new CertificateNotFoundException(errorString);
            }
            catch (ArgumentException a)
            {
                string errorString =
                    string.Format("{0}. {1}", CoreResources.ErrorReadingFromCertStore, a.Message);

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, errorString);
                throw new CertificateNotFoundException(errorString);
            }
            finally
            {
                // Runs on the match, no-match and rethrow paths alike.
                certificateStore.Close();
            }
            // Reached only when the loop finished without a match.
            return null;
        }

        /// <summary>
        /// Convenience method to get all the personal certificates from the current user's "my" certificate store
        /// </summary>
        public static IList<X509Certificate2> GetPersonalCertificatesFromStore() {
            X509Store certificateStore = new X509Store(StoreName.My,
                                                   StoreLocation.CurrentUser);
            List<X509Certificate2> certificateList = new List<X509Certificate2>();

            try
            {
                certificateStore.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 certificate in certificateStore.Certificates)
                {
                    // Only certificates that carry a private key and have a non-empty friendly
                    // name are kept, so every wrapper built from this list has a visible display
                    // name.
                    if (certificate.HasPrivateKey && !string.IsNullOrEmpty(certificate.FriendlyName)) {
                        certificateList.Add(certificate);
                    }
                }

                // An empty list here means the store was read but nothing passed the filter.
                return certificateList;
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                string errorString =
                    string.Format("{0}. {1}", CoreResources.ErrorReadingFromCertStore, e.Message);

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, errorString);
                // Unlike the single lookup, a failure here yields null rather than an exception,
                // so callers must check for null.
                return null;
            }
            catch (System.Security.SecurityException s)
            {
                string errorString =
                    string.Format("{0}. {1}", CoreResources.ErrorReadingFromCertStore, s.Message);

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, errorString);
                return null;
            }
            catch (ArgumentException a)
            {
                string errorString =
                    string.Format("{0}. {1}", CoreResources.ErrorReadingFromCertStore, a.Message);

                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, errorString);
                return null;
            }
            finally
            {
                certificateStore.Close();
            }
        }

        /// <summary>
        /// Convenience method to get all the personal aliases from the current user's "my" certificate store
        /// </summary>
        public static IList<CertificateWrapper> GetPersonalAliasesFromStore()
        {
            List<CertificateWrapper> stringList = new List<CertificateWrapper>();
            IList<X509Certificate2> certificateList = GetPersonalCertificatesFromStore();

            // A null from a failed read gives an empty list, so callers of this method see the
            // same result for a failed read and for a store with no matching certificates.
            if (certificateList != null) {
                foreach (X509Certificate2 certificate in certificateList)
                {
                    stringList.Add(new CertificateWrapper(certificate));
                }
                return stringList;
            }
            return stringList;
        }
    }

    /// <summary>
    /// Wrapper class to display the alias in a UI element.
    /// </summary>
    public class CertificateWrapper {

        /// <summary>
        /// Set once in the constructor; every member of the wrapper reads from it.
        /// </summary>
        readonly X509Certificate2 _certificate;

        public CertificateWrapper(X509Certificate2 certificate) {
            _certificate = certificate;
        }


        /// <summary>
        /// DisplayName and ToString both return the friendly name, so a list control shows the
        /// alias whether it binds the property or calls ToString.
        /// </summary>
        public string DisplayName {
            get { return Certificate.FriendlyName; }
        }

        public X509Certificate2 Certificate {
            get { return _certificate; }
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (object.ReferenceEquals(obj, this)) {
                return true;
            }
            CertificateWrapper other = obj as CertificateWrapper;
            if (other == null) {
                return false;
            }
            // Two wrappers are equal when their certificates are equal, and GetHashCode delegates
            // to the same certificate, so hashing and selection in a list depend on the
            // certificate and not on the wrapper instance.
            return this.Certificate.Equals(other.Certificate);
        }

        public override int GetHashCode() {
            return Certificate.GetHashCode();
        }

        public override string ToString() {
            return Certificate.FriendlyName;
        }
    }

}
