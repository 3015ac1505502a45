/*
 * Represents one build result contribution from a repository, with its type id, item and content
 * ids, length, label, component name and a name-to-value map of extended properties. The
 * constructor checks the repository URL and type id, derives URI and loads the property array into
 * ExtendedProperties. The getters read well-known keys from that map, falling back to an empty
 * string or zero when a key is absent.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.build.common.model;
using com.ibm.team.build.client.wrappers.tests;
using com.ibm.team.build.client.wrappers.compilation;


namespace com.ibm.team.build.client.wrappers
{
    /// <summary>
    /// Wrapper for Build Result Contributions
    /// </summary>
    public class BuildResultContributionWrapper : Wrapper
    {
        private readonly String repositoryURL;

        public string ContributionTypeId { get; private set; }
        public string ItemId { get; private set; }

        public string ContentId { get; private set; }
        public long ContentLength { get; private set; }
        public string URI { get; private set; }

        public string Label { get; private set; }
        public string ComponentName { get; private set; }

        public string ContentURI { get; set; }

        public Dictionary<String, String> ExtendedProperties;

        public BuildResultContributionWrapper(String repositoryURL, String contributionTypeId, String itemId, String contentId, long contentLenght, String label, String componentName, ContributionProperty[] props)
            : base()
        {
            Wrapper.AssertNotNullOrEmpty("repository URL should not be empty or null", repositoryURL);
            Wrapper.AssertNotNullOrEmpty("ContributionTypeId should not be empty or null", contributionTypeId);
            this.repositoryURL = repositoryURL;
            this.ContributionTypeId = contributionTypeId;
            this.ItemId = itemId;
            this.ContentId = contentId;
            this.ContentLength = contentLenght;
            // Must follow the assignments of ContentId and ContributionTypeId, which GetURI reads.
            this.URI = GetURI();
            this.Label = label;
            this.ComponentName = componentName;
            ExtendedProperties = new Dictionary<string, string>();
            if (props != null)
            {
                foreach (ContributionProperty prop in props)
                {
                    // Dictionary.Add throws ArgumentException if two properties share a name, so
                    // property names must be unique; a null name also throws.
                    ExtendedProperties.Add(prop.Name, prop.Value);
                }
            }

        }

        private String GetURI()
        {
            // Only a fixed work items contribution with a content id gets a URI: content id "abc"
            // gives "content/abc", and every other case leaves URI null.
            if ((ContentId != null)
                    && (ContributionTypeId.Equals(BuildResultContributionType.FIXED_WORKITEMS)))
            {
                return ("content/" + ContentId);
            }
            return null;
        }

        public override String RepositoryURL
        {
            get { return repositoryURL; }
        }

        public String getFileNamePropVal()
        {
            String fname;
            if (ExtendedProperties.TryGetValue(BuildContributionExtendedPropType.FILE_NAME, out fname))
            {
                return fname;
            }
            return string.Empty;
        }
        public long getSizePropVal()
        {
            long fSize = 0;
            String fSizeString;
            // Text that is not a whole number or does not fit in a long is caught, so the method
            // returns 0 just as it does when the key is missing; "2048" returns 2048.
            if (ExtendedProperties.TryGetValue(BuildContributionExtendedPropType.FILE_SIZE, out fSizeString))
            {
                try
                {
                    fSize = long.Parse(fSizeString);

                }
                catch (ArgumentException)
                {

                }
                catch (FormatException)
                {

                }
                catch (OverflowException)
                {

                }
            }
            return fSize;
        }

        public String getURLPropVal()
        {
            String url;
            if (ExtendedProperties.TryGetValue(BuildContributionExtendedPropType.EXTERNAL_LINK, out url))
            {
                return url;
            }
            return string.Empty;

        }

        public String getContentURI()
        {
            // ContentURI is appended as is, so a null ContentURI yields just the repository URL,
            // and any separator must already be in one of the two parts.
            return RepositoryURL + ContentURI;
           
        }


    }
}
