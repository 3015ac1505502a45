namespace com.ibm.team.repository {
    using System;
    using System.Net;
    using System.Runtime.Serialization;

    /// <summary>
    /// A repository operation failed: the server refused or could not be reached, or its answer
    /// could not be used.
    /// </summary>
    [Serializable]
    public class TeamRepositoryException : Exception {
        /// <summary>
        /// What the server sent with its refusal under "errorData" (a JSONObject when it is an
        /// object); null when its answer, the message, holds none or is no JSON.
        /// </summary>
        public Object ErrorData {
            get {
                try {
                    com.ibm.team.foundation.json.JSONObject answer = com.ibm.team.foundation.json.JSONObject.ParseAny(new System.IO.StringReader(Message ?? String.Empty)) as com.ibm.team.foundation.json.JSONObject;
                    return answer != null ? answer.Get("errorData") : null;
                } catch (Newtonsoft.Json.JsonException) {
                    return null;
                }
            }
        }

        /// <summary>
        /// The status the server sent with its refusal, whose "-children" are its details (a
        /// JSONObject); null when the message holds no JSON object.
        /// </summary>
        public Object ErrorStatusData {
            get {
                try {
                    return com.ibm.team.foundation.json.JSONObject.ParseAny(new System.IO.StringReader(Message ?? String.Empty)) as com.ibm.team.foundation.json.JSONObject;
                } catch (Newtonsoft.Json.JsonException) {
                    return null;
                }
            }
        }

        public TeamRepositoryException(String message) : base(message) { }

        public TeamRepositoryException(String message, Exception cause) : base(message, cause) { }

        /// <summary>
        /// A call through a service proxy hands its exception back serialized under Mono.
        /// </summary>
        protected TeamRepositoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// The server-side exception that the HTTP status of the refusal stands for (403 a
        /// permission denied, 404 an item not found, 409 stale data), or null.
        /// </summary>
        public String RemoteExceptionType {
            get {
                WebException web = InnerException as WebException;
                HttpWebResponse response = web != null ? web.Response as HttpWebResponse : null;
                if (response == null) {
                    return null;
                }
                switch (response.StatusCode) {
                    case HttpStatusCode.Forbidden: return "com.ibm.team.repository.common.PermissionDeniedException";
                    case HttpStatusCode.NotFound: return "com.ibm.team.repository.common.ItemNotFoundException";
                    case HttpStatusCode.Conflict: return "com.ibm.team.repository.common.StaleDataException";
                    default: return null;
                }
            }
        }
    }

    /// <summary>
    /// The server refused a call on behalf of an OSLC provider that wants its own sign-in; the
    /// response carries the sign-in page in its "X-jazz-web-oauth-url" header.
    /// </summary>
    [Serializable]
    public class OSLCTeamRepositoryException : TeamRepositoryException {
        public readonly WebResponse httpResponse;

        public OSLCTeamRepositoryException(String message, WebResponse httpResponse, Exception cause)
            : base(message, cause) {
            this.httpResponse = httpResponse;
        }

        protected OSLCTeamRepositoryException(SerializationInfo info, StreamingContext context) : base(info, context) {
            httpResponse = (WebResponse)info.GetValue("httpResponse", typeof(WebResponse));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("httpResponse", httpResponse, typeof(WebResponse));
        }
    }
}
