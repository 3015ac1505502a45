/*
 * Edits a string-to-string property dictionary in the standard collection editor dialog. GetItems
 * turns each key/value pair into a PropertyDictionaryEntry for the dialog to show. New rows start
 * with placeholder text, and SetItems builds a fresh PropertyDictionary from the edited entries.
 * CreateCollectionForm adjusts the stock dialog by reaching its non-public members by name.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel.Design;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
    class PropertyDictionaryEditor : CollectionEditor
    {
        public PropertyDictionaryEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// Each adjustment looks up one non-public member of the form by name. When a lookup
        /// returns null, that adjustment is skipped and the form is still returned.
        /// </summary>
        protected override CollectionForm CreateCollectionForm() {
            CollectionForm form = base.CreateCollectionForm();
            form.Text = ScmUIResources.USER_PROPERTIES_TITLE;
            Type t = form.GetType();
            PropertyInfo p = t.GetProperty("CollectionEditable", BindingFlags.NonPublic | BindingFlags.Instance);
            if (p != null) {
                p.SetValue(form, true, null);
            }
            FieldInfo f = t.GetField("propertyBrowser", BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null) {
                PropertyGrid grid = (PropertyGrid)f.GetValue(form);
                if (grid != null) {
                    grid.ToolbarVisible = false;
                    grid.PropertySort = PropertySort.Alphabetical;
                }
            }

            f = t.GetField("membersLabel", BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null) {
                Label label = (Label)f.GetValue(form);
                Control parent = label.Parent;
                Label sublabel = new Label();
                sublabel.Text = ScmUIResources.USER_PROPERTIES_SUBTITLE;
                // The members label sits inside a parent container, so its position on the form is
                // its own offset plus the parent's offset.
                sublabel.Top = label.Top + parent.Top;
                sublabel.Left = label.Left + parent.Left;
                sublabel.AutoSize = true;
                form.Controls.Add(sublabel);
                int index = form.Controls.GetChildIndex(parent);
                // Moving the new label to the container's index places it just in front of that
                // container in the z-order, so the container does not hide it.
                form.Controls.SetChildIndex(sublabel, index);
            }

            f = t.GetField("propertiesLabel", BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null) {
                Label label = (Label)f.GetValue(form);
                label.Visible = false;
            }

            return form;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(PropertyDictionaryEntry);
        }

        protected override object CreateInstance(Type itemType)
        {
            // Every new row starts with placeholder resource strings as its name and value,
            // whatever item type is requested.
            return new PropertyDictionaryEntry(ScmUIResources.PROPERTY_NAME, ScmUIResources.PROPERTY_VALUE);
        }

        protected override string GetDisplayText(object value) {
            return base.GetDisplayText(value);
        }

        protected override object[] GetItems(object editValue)
        {
            if (editValue == null)
            {
                return new object[1];
            }
            System.Collections.ICollection dictionary = editValue as System.Collections.ICollection;
            if (dictionary == null)
            {
                throw new ArgumentNullException("editValue");
            }

            object[] objArray = new object[dictionary.Count];
            int index = 0;
            // Enumerates the collection as string key/value pairs, so each pair becomes one entry
            // in the same order the dictionary yields them.
            foreach (System.Collections.Generic.KeyValuePair<string, string> entry in dictionary)
            {
                PropertyDictionaryEntry listEntry = new PropertyDictionaryEntry(entry.Key, entry.Value);
                objArray[index] = listEntry;
                index++;
            }
            return objArray;
        }

        protected override object SetItems(object editValue, object[] value)
        {
            PropertyDictionary dictionary = editValue as PropertyDictionary;
            dictionary = new PropertyDictionary();
            foreach (PropertyDictionaryEntry entry in value) {
                // Later entries with a repeated name overwrite earlier ones, so duplicate names in
                // the dialog collapse to the last value.
                dictionary[entry.Name] = entry.Value;
            }
            return dictionary;
        }
    }
}
