/*
 * Turns rich-hover preview responses into RichHoverData, from one of two response shapes. A JSON
 * response is keyed by resource URL. GetPreviewJSON finds the entry for a link, first under the
 * link as given and then with the repository root swapped for the server's public URI. That entry
 * holds either an oslcCompact or a compactRendering object. AuthRequired reads an OAuth flag from
 * the same entry. The other shape is an RDF/XML CompactRendering document, read with namespaced
 * XPath queries. Size values from both shapes are turned into pixel numbers, with a fallback when
 * they are missing or unreadable.
 */
using com.ibm.team.foundation.ui.labels;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using com.ibm.team.foundation.json;
using System.Web;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.richhover
{
    /// <summary>
    /// RICH_HOVER_PARSE_JSON
    ///     "http://localhost:9443/jazz/resource/itemName/com.ibm.team.workitem.WorkItem/1": {
    ///             "oslcCompact":{
    ///                 "dc:title": "1 Task 1",
    ///                 "jp:icon": {
    ///                     "rdf:resource": "http://localhost:9443/jazz/secure/g%2Ficons%2Fdefault%2Fcustom_implied%20workitem%20q/images/com.ibm.team.workitem.WorkItem/16"
    ///                 },
    ///                 "jp:smallPreview": {
    ///                     "rdf:resource": "http://localhost:9443/jazz/natpage/resource/WorkItemCompactRenderingXHTML?vi=1008&contextId=1008-2e295aa3-05dg",
    ///                     "jp:preferred_height": "24px",
    ///                     "jp:preferred_width": "300px"
    ///                 }
    ///             }
    ///         }
    /// RICH_HOVER_PARSE_JSON
    /// </summary>
    class ResourcePreviewParser
    {
        // JSON terms and keys
        private const String COMPACT_RENDERING = "compactRendering";
        /// <summary>
        /// Keys read from the inner rendering object. The title is HTML-decoded before use.
        /// </summary>
        private const String TITLE = "title";
        //got shortTitle and abbreviation for work item as well
        private const String ABBREVIATION = "abbreviation";
        private const String SHORTTITLE = "shortTitle";
        private const String ICON = "icon";
        /// <summary>
        /// In the compactRendering shape this key holds a preview URL string. In the oslcCompact
        /// shape it holds an object with document, hintWidth and hintHeight.
        /// </summary>
        private const String SMALL_PREVIEW = "smallPreview";
        /// <summary>
        /// Width and height keys that sit beside the preview URLs in the flat compactRendering
        /// shape only.
        /// </summary>
        private const String SMALL_WIDTH = "smallWidth";
        private const String SMALL_HEIGHT = "smallHeight";
        private const String LARGE_PREVIEW = "largePreview";
        private const String LARGE_WIDTH = "largeWidth";
        private const String LARGE_HEIGHT = "largeHeight";
        /// <summary>
        /// Read by AuthRequired from the per-URL entry, not from the inner rendering object.
        /// </summary>
        private const String OAUTH_ERROR = "oauthRequired";
        private const String TOKEN = "token";
        /// <summary>
        /// If this key is present in the entry, the oslcCompact layout is parsed instead of
        /// compactRendering.
        /// </summary>
        private const String OSLC_COMPACT = "oslcCompact";
        private const String DOCUMENT = "document";
        private const String HINT_WIDTH = "hintWidth";
        private const String HINT_HEIGHT = "hintHeight";
        private const String INITIAL_HEIGHT = "initialHeight";

        /// <summary>
        /// Used twice: as a cheap text check before any XML is parsed, and as the namespace bound
        /// to the dc prefix.
        /// </summary>
        private const String TERMS_NS = "http://purl.org/dc/terms/";
        //XML XPath
        private const String TITLE_URI = "//jp:CompactRendering/dc:title";
        /// <summary>
        /// These queries depend on the rdf, dc and jp prefixes that GetNamespaceManager registers.
        /// Queries ending in an attribute step return that attribute's text.
        /// </summary>
        private const String ICON_URI = "//jp:CompactRendering/jp:icon/@rdf:resource";
        private const String SMALL_PREVIEW_URI = "//jp:CompactRendering/jp:smallPreview/@rdf:resource";
        private const String SMALL_WIDTH_URI = "//jp:CompactRendering/jp:smallPreview/@jp:preferred_width";
        private const String SMALL_HEIGHT_URI = "//jp:CompactRendering/jp:smallPreview/@jp:preferred_height";
        private const String LARGE_PREVIEW_URI = "//jp:CompactRendering/jp:largePreview/@rdf:resource";
        private const String LARGE_WIDTH_URI = "//jp:CompactRendering/jp:largePreview/@jp:preferred_width";
        private const String LARGE_HEIGHT_URI = "//jp:CompactRendering/jp:largePreview/@jp:preferred_height";

        // OAUTH REQUIRED
        // {"oauthRequired":"true","token":"<token>"}}]
        public static bool AuthRequired(String  compactRenderingJson, 
            String linkUrl, out String token) {

            // Assigned first because an out parameter must be set on every return path, including
            // the early false return.
            token = null;

            // The as-cast yields null when the top-level JSON value is not an object, for example
            // an array.
            JSONObject aObject = JSONObject.ParseAny(new StringReader(compactRenderingJson)) as JSONObject;
            if (aObject == null)
            {
                // Defect 157864 - API always return HTTP 200 and provide authentication information in the body of the response
                return false;
            }
            return AuthRequired(aObject, linkUrl, out token);
        }

        public static bool AuthRequired(JSONObject compactRenderingJson,
            String linkUrl, out String token)
        {
            token = null;

            // A missing entry for this link means no authentication is requested.
            JSONObject compactRenderingObj = GetPreviewJSON(compactRenderingJson, linkUrl);
            if (compactRenderingObj == null)
            {
                return false;
            }

            bool result = false;
            // The flag counts as set when its text equals "true", ignoring case.
            if (compactRenderingObj.Contains(OAUTH_ERROR))
            {
                Object error = compactRenderingObj.Get(OAUTH_ERROR);
                // ToString lets the flag arrive either as a JSON boolean or as a string. The token
                // is null when it is absent or is not a string.
                result = error == null ? false : error.ToString().Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
                token = compactRenderingObj.Get(TOKEN) as String;
            }
            return result;
        }

        public static RichHoverData ParseCompactRenderingJson(JSONObject compactRenderingJson,
            String linkUrl)
        {

            // Returns null when the response has no object for this link, under either the local
            // or the public URI.
            JSONObject aCompatObject = GetPreviewJSON(compactRenderingJson, linkUrl);
            if (aCompatObject == null)
            {
                return null;
            }

            string renderingType = COMPACT_RENDERING;
            bool useOslcCompact = false;
            // When both shapes are present, oslcCompact takes priority.
            if (aCompatObject.Contains(OSLC_COMPACT))
            {
                renderingType = OSLC_COMPACT;
                useOslcCompact = true;
            }

            // oslcCompact or compactRendering
            JSONObject aRenderObject = aCompatObject.Get(renderingType) as JSONObject;
            // An entry with no object under the chosen key gives null, not an empty RichHoverData.
            if (aRenderObject == null)
            {
                return null;
            }
            // RequiresAuthentication is set to false here; the OAuth case is detected separately
            // by AuthRequired.
            RichHoverData hoverData = new RichHoverData
            {
                Title = Decode(aRenderObject.Get(TITLE) as String),
                IconUrl = aRenderObject.Get(ICON) as String,
                RequiresAuthentication = false
            };

            // In oslcCompact, each preview is optional. A missing preview object leaves its URL
            // and size unset.
            if (useOslcCompact)
            {
                // smallPreview
                JSONObject smallPreviewObject = aRenderObject.Get(SMALL_PREVIEW) as JSONObject;
                if (smallPreviewObject != null)
                {
                    hoverData.SmallPreview = smallPreviewObject.Get(DOCUMENT) as String;
                    // size - preferred_height & preferred_width
                    hoverData.SmallSize = new Size(
                        parseSizeInToPx(smallPreviewObject.Get(HINT_WIDTH) as String),
                        parseSizeInToPx(smallPreviewObject.Get(HINT_HEIGHT) as String));
                };

                // largePreview
                JSONObject largePreviewObject = aRenderObject.Get(LARGE_PREVIEW) as JSONObject;
                if (largePreviewObject != null)
                {
                    hoverData.LargePreview = largePreviewObject.Get(DOCUMENT) as String;
                    // size - preferred_height & preferred_width
                    hoverData.LargeSize = new Size(
                        parseSizeInToPx(largePreviewObject.Get(HINT_WIDTH) as String),
                        parseSizeInToPx(largePreviewObject.Get(HINT_HEIGHT) as String));

                }


            }
            else
            {
                // The flat shape reads sizes through parseSizeInDouble, so missing values give a
                // 300 by 300 size even when the preview URL is absent.
                hoverData.SmallPreview = aRenderObject.Get(SMALL_PREVIEW) as String;
                hoverData.SmallSize = new Size(
                    parseSizeInDouble(aRenderObject.Get(SMALL_WIDTH)),
                    parseSizeInDouble(aRenderObject.Get(SMALL_HEIGHT)));
                hoverData.LargePreview = aRenderObject.Get(LARGE_PREVIEW) as String;
                hoverData.LargeSize = new Size(
                    parseSizeInDouble(aRenderObject.Get(LARGE_WIDTH)),
                    parseSizeInDouble(aRenderObject.Get(LARGE_HEIGHT)));
            }
            return hoverData;
        }

        /// <summary>
        /// Returns null for a null response. Otherwise it returns the entry found by a local-URI
        /// lookup, or failing that a public-URI lookup.
        /// </summary>
        private static JSONObject GetPreviewJSON(JSONObject compactRenderingJson, String linkUrl)
        {
            if (compactRenderingJson == null)
            {
                return null;
            }

            // look first for local URI before looking at public URI.
            String key = GetKey(compactRenderingJson, linkUrl, false);
            JSONObject compactRenderingObj = compactRenderingJson.Get(key) as JSONObject;
            if (compactRenderingObj == null)
            {
                // The second attempt rewrites the link to the server's public URI, which only
                // happens for a logged-in repository that reports one.
                key = GetKey(compactRenderingJson, linkUrl, true);
                compactRenderingObj = compactRenderingJson.Get(key) as JSONObject;
            }

            return compactRenderingObj;
        }

        // XML Compact Rendering
        // http://localhost:9443/jazz/natpage/resource/WorkItemCompactRenderingXHTML?vi=1024&contextId=1024-2e29e70a-bi6d
        // There are 2 responses given from the above Rest API, 
        //  1.  XML response

        //<rdf:RDF xmlns:dc="http://purl.org/dc/terms/" xmlns:jp="http://jazz.net/xmlns/prod/jazz/presentation/1.0/" xmlns:oslc="http://open-services.net/xmlns/core/1.0/" xmlns:rdf="http://www.w3.org/1999/02/22-rdf-syntax-ns#">
        //  <jp:CompactRendering rdf:about="http://localhost:9443/jazz/resource/itemName/com.ibm.team.workitem.WorkItem/1024">
        //    <dc:title>1024 F1 J Request access</dc:title>
        //    <jp:icon rdf:resource="http://localhost:9443/jazz/secure/g%2Ficons%2Fdefault%2Fcustom_epic_epic_red%20x%20workitem/images/com.ibm.team.workitem.WorkItem/16" />
        //    <jp:smallPreview rdf:resource="http://localhost:9443/jazz/natpage/resource/WorkItemCompactRenderingXHTML?vi=1024&amp;contextId=1024-2e29e70a-bi6d" jp:preferred_width="255px" jp:preferred_height="21px" />
        //    <jp:largePreview rdf:resource="http://localhost:9443/jazz/natpage/resource/WorkItemCompactRenderingXHTML?vi=1024&amp;contextId=1024-2e29e70a-bi6d" jp:preferred_width="255px" jp:preferred_height="21px" />
        //  </jp:CompactRendering>
        //</rdf:RDF>


        internal static RichHoverData ParseResponseXML(String response)
        {
            // Stays null unless parsing gets as far as creating the result object.
            RichHoverData hoverData = null;

            // Empty input, or input lacking the dc terms namespace text, returns null without
            // attempting an XML parse.
            if (String.IsNullOrEmpty(response)) return null;
            // And return null if it doesn't contain the right namespaces
            if (!response.Contains(TERMS_NS)) return null;

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources such as DTDs are not fetched while the
                // document loads.
                doc.XmlResolver = null;
                // Assigning InnerXml parses the text. Malformed XML throws here and lands in the
                // catch below.
                doc.InnerXml = response;
                XPathNavigator navigator = doc.CreateNavigator();
                XmlNamespaceManager manager = GetNamespaceManager(navigator);

                // Because the object exists from this point, a later exception returns a partly
                // filled object instead of null.
                hoverData = new RichHoverData();
                hoverData.Title = GetValue(navigator, manager, TITLE_URI);
                hoverData.IconUrl = GetValue(navigator, manager, ICON_URI);
                hoverData.LargePreview = GetValue(navigator, manager, LARGE_PREVIEW_URI);
                hoverData.SmallPreview = GetValue(navigator, manager, SMALL_PREVIEW_URI);
                // Sizes are read only for a preview that has a URL. Otherwise the size properties
                // keep whatever default RichHoverData gives them.
                if (!String.IsNullOrEmpty(hoverData.LargePreview))
                {
                    String width = GetValue(navigator, manager, LARGE_WIDTH_URI);
                    String height = GetValue(navigator, manager, LARGE_HEIGHT_URI);
                    // Example: preferred_width "255px" and preferred_height "21px" give a size of
                    // 255 by 21.
                    hoverData.LargeSize = new Size(CalculatePixelValue(width), CalculatePixelValue(height));
                }
                if (!String.IsNullOrEmpty(hoverData.SmallPreview))
                {
                    String width = GetValue(navigator, manager, SMALL_WIDTH_URI);
                    String height = GetValue(navigator, manager, SMALL_HEIGHT_URI);
                    hoverData.SmallSize = new Size(CalculatePixelValue(width), CalculatePixelValue(height));
                }
            }
            catch (Exception e) // Need to catch exceptions in case of invalid XML or if the navigator is locate to a different doc.
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error parsing hover XML " + e);
            }

            return hoverData;
        }

        /// <summary>
        /// Returns null for a null navigator. Otherwise the returned manager shares the navigator's
        /// name table.
        /// </summary>
        private static XmlNamespaceManager GetNamespaceManager(XPathNavigator navigator)
        {
            if (navigator != null)
            {
                XmlNamespaceManager manager = new XmlNamespaceManager(navigator.NameTable);
                manager.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                manager.AddNamespace("dc", TERMS_NS);
                manager.AddNamespace("jp", "http://jazz.net/xmlns/prod/jazz/presentation/1.0/");
                return manager;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the query matches nothing. For an attribute match, Value is the
        /// attribute text; for an element match, it is the element's text content.
        /// </summary>
        public static String GetValue(XPathNavigator navigator, XmlNamespaceManager manager, String xQuery)
        {
            XPathNavigator node = navigator.SelectSingleNode(xQuery, manager);
            if (node == null)
            {
                return null;
            }
            return node.Value;
        }

        /**
         * Since px and em are measurements of the same distance, an em (or ex) is taken as
         * 16 times a px.
         * 
         * @param value
         *          The value from the XML string
         * @return The pixel value
         */
        private static int CalculatePixelValue(String value)
        {
            // Stays 0 for null or empty input. int.TryParse also leaves 0 on failure, so "1.5em"
            // yields 0 and "abc" yields 0. The unit checks run em first, then ex, then px.
            // Examples: "2em" gives 32, "21px" gives 21, and a bare "40" gives 40.
            int newValue = 0;
            if (!String.IsNullOrEmpty(value))
            {
                if (value.Contains(SizeUnit.em.ToString()))
                {
                    value = value.Replace(SizeUnit.em.ToString(), "");
                    int.TryParse(value, out newValue);
                    newValue *= 16;
                }
                else if (value.Contains("ex"))
                {
                    value = value.Replace("ex", "");
                    int.TryParse(value, out newValue);
                    newValue *= 16;
                }
                else if (value.Contains(SizeUnit.px.ToString()))
                {
                    value = value.Replace(SizeUnit.px.ToString(), "");
                    int.TryParse(value, out newValue);
                }
                else
                {
                    int.TryParse(value, out newValue);
                }
            }
            return newValue;
        }

        /*
         * XML is not as forgiving as HTML is, so entities/special characters need to be decoded 
         * so they can be displayed properly.
         */
        private static String Decode(String str)
        {
            // Entities are decoded and control characters are then stripped, so "A &amp; B"
            // becomes "A & B". Null or empty input is returned unchanged.
            if (!String.IsNullOrEmpty(str))
            {
                return LabelUtil.RemoveControlCharacters(HttpUtility.HtmlDecode(str));
            }
            return str;
        }

        private static String GetKey(JSONObject response, String linkUrl, bool usePublicURI)
        {
            String result = null;

            if (!String.IsNullOrEmpty(linkUrl))
            {
                if (usePublicURI)
                {
                    // replace by public URI if it exists in one of the connected RTC repositories
                    ITeamRepository repo = GetConnectedRepositoryForUri(linkUrl);
                    // The rewrite happens only when a connected repository owns the URL and
                    // advertises a non-empty public URI. Otherwise the original link is matched.
                    if (repo != null &&
                        repo.ServerInfo != null &&
                        !String.IsNullOrEmpty(repo.ServerInfo.PublicUri))
                    {
                        linkUrl = ReplaceWithPublicURL(linkUrl, repo.ConnectionInfo.RepositoryURI, repo.ServerInfo.PublicUri);
                    }
                }
                result = linkUrl;
                foreach (Object obj in response.Keys)
                {
                    String key = obj as String;
                    if (!String.IsNullOrEmpty(key))
                    {
                        if (linkUrl.Equals(key) || linkUrl.StartsWith(key))
                        {
                            result = key;
                            break;
                        }
                    }
                }

            }

            return result;
        }

        private static String ReplaceWithPublicURL(String linkUrl, String repositoryUri, String publicUri)
        {
            return linkUrl.Replace(SuffixSlash(repositoryUri), SuffixSlash(publicUri));
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Any other value gains a "/" unless it already
        /// ends with one.
        /// </summary>
        private static String SuffixSlash(String url)
        {
            if (!String.IsNullOrEmpty(url))
            {
                if (!url.EndsWith("/"))
                {
                    url += "/";
                }
            }
            return url;
        }

        /// <summary>
        /// Asks the team platform client which managed repository owns the URI. The result is
        /// returned only while that repository is logged in; otherwise the method returns null.
        /// </summary>
        private static ITeamRepository GetConnectedRepositoryForUri(String uri)
        {
            ITeamRepository result = null;
            ITeamRepository managingTeamRepository;

            Boolean check = TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(uri, out managingTeamRepository);
            if (check)
            {
                if (managingTeamRepository != null)
                {
                    // Ensure the team repository is connected.
                    if (managingTeamRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        result = managingTeamRepository;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts JSON numbers as long, double or int, or a string that double.Parse accepts under
        /// the current culture. Anything else, including null or "21px", falls back to 300.
        /// Example: long 255 gives 255.0, and "21.5" gives 21.5.
        /// </summary>
        private static double parseSizeInDouble(object size)
        {
            if (size != null)
            {
                if (size is long)
                {
                    return (long)size;
                }
                else if (size is double)
                {
                    return (double)size;
                }
                else if (size is int)
                {
                    return (int)size;
                }
                else if (size is string)
                {
                    try
                    {
                        return double.Parse(size as string);
                    }
                    catch (Exception)
                    {
                        // fail silently
                    }
                }
            }

            return 300d;
        }

        /// <summary>
        /// A trailing "em" or "px" is cut off before parsing, and em values are multiplied by 12.
        /// Examples: "300px" gives 300, "2em" gives 24, and "24" gives 24. Null input gives 300. So
        /// does unparsable text, which also writes a warning trace.
        /// </summary>
        private static double parseSizeInToPx(String sizeString)
        {
            if (sizeString != null)
            {
                try
                {
                    String doubleValue;
                    if (sizeString.EndsWith(SizeUnit.em.ToString()) || sizeString.EndsWith(SizeUnit.px.ToString()))
                    {
                        doubleValue = sizeString.Substring(0, sizeString.Length - 2);

                    }
                    else
                    {
                        doubleValue = sizeString;
                    }
                    double value = double.Parse(doubleValue);

                    //Convert em to pixels.
                    if (sizeString.EndsWith(SizeUnit.em.ToString()))
                    {
                        return value * 12.0;
                    }
                    else
                    {
                        return value;
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Error parsing size string " + e);
                }
            }
            return 300d;
        }

        /// <summary>
        /// The member names double as the unit suffix text, since ToString returns "px" and "em".
        /// </summary>
        public enum SizeUnit
        {
            px,
            em
        };

    }
}
