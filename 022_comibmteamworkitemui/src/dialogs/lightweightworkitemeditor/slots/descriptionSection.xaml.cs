using System;
using com.ibm.team.repository.dtos;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.repository.service;
using com.ibm.team.workitem.common;
using com.ibm.team.workitem.common.model;
using com.ibm.team.foundation.ui.util;

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor.slots
{
    /// <summary>
    /// Interaction logic for DescriptionSection.xaml
    /// </summary>
    public partial class DescriptionSection : UserControl
    {
        public DescriptionSection()
        {
            this.InitializeComponent();
        }

        private LightweightWorkItemEditorContext context;

        public void SetContext(LightweightWorkItemEditorContext editorContext)
        {
            this.context = editorContext;
        }

        public void SetCurrentValues(String attributeName, com.ibm.team.repository.dtos.Value attributeValue)
        {
            // The cast throws InvalidCastException unless the value is a ContentDTO; attributeName
            // is not used.
            String text = ((com.ibm.team.workitem.rest.dto.ContentDTO)attributeValue).Content;
            // The stored content is HTML, so markup is stripped first and entities decoded after;
            // decoding first would turn escaped text such as "&lt;b&gt;" into tags that the
            // converter would then strip.
            this.descriptionText.Text = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(text));
        }
    }
}
