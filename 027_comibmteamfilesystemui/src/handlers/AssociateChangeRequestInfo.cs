/*
 * Mutable holder for a change-request association: the DTO, the consumer repository URI, the
 * parent control, and whether a new request should be created.
 */
using com.ibm.team.filesystem.rest.client.changeset;

namespace com.ibm.team.filesystem.ui.handlers
{
  class AssociateChangeRequestInfo
  {
    public bool isCreateCR { get; set; }

    public System.Windows.DependencyObject ParentControl { get; set; }

    private AssociateChangeRequestInfoDTO dto;

    public AssociateChangeRequestInfoDTO Dto
    {
      get { return dto; }
      set { dto = value; }
    }

    private string consumerRepoUri;

    public string ConsumerRepoUri
    {
      get { return consumerRepoUri; }
      set { consumerRepoUri = value; }
    }
  }
}
