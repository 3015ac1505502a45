/*
 * Holds the authentication type name for basic authentication.
 */
namespace com.ibm.team.repository.common {
    public static class AuthorizationConsts {
        public const string BASIC_AUTHENTICATION_TYPE = "Basic";
    }
}
