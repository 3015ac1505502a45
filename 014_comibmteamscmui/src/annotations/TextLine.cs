/*
 * Represents one line of text in a line comparison, keeping its current number, the number it had
 * in the original text (-1 when unknown), and a blame path of change sets. setOriginalLineNumber
 * marks a line as traced and records where it came from.
 */
using System;
using com.ibm.team.foundation.core.quickdiff;
using System.Windows.Controls;
using System.Collections.Generic;
using com.ibm.team.scm;

namespace com.ibm.team.scm.ui.annotations {
    class TextLine : ILCSComparisonUnit {

        private int number;
        private String text;
        private int originalNumber;

        private List<IChangeSetHandle> blamePath;

        public TextLine(int number, bool original, String text) {
            this.number = number;
            this.text = text;
            // -1 is the sentinel that original() tests for.
            this.originalNumber = original ? number : -1;
        }

        public bool sameText(TextLine l) {
            // The hash test is a quick reject; Equals still confirms, since equal hashes do not
            // prove equal text.
            return text.GetHashCode() == l.text.GetHashCode() && l.text.Equals(text);
        }

        public int lineNumber() {
            return number;
        }

        public bool original() {
            return originalNumber != -1;
        }

        public int originalLineNumber() {
            return originalNumber;
        }

        public void setOriginalLineNumber(int number, List<IChangeSetHandle> blamePath, IChangeSetHandle latest) {
            originalNumber = number;

            // The list is rebuilt with latest first, then the given path: latest C with path [A,
            // B] gives [C, A, B].
            this.blamePath = new List<IChangeSetHandle>(blamePath.Count + 1);
            this.blamePath.Add(latest);
            this.blamePath.AddRange(blamePath);
        }
        
        public String toString() {
            return number + " " + text + "\n";
        }

        public List<IChangeSetHandle> getBlamePath() {
            if (blamePath == null) {
                // An untraced line gets a fresh empty list, so callers need no null check, but
                // anything added to it is not kept.
                return new List<IChangeSetHandle>(0);
            }
            return blamePath;
        }            

        #region ILCSComparisonUnit Members

        public bool sameText(ILCSComparisonUnit l)
        {
            // A unit of any other type never matches.
            if (!(l is TextLine))
                return false;

            return this.sameText((TextLine)l);
        }

        #endregion
    }

}
