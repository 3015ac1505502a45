namespace com.ibm.team.feeds.text
{

    /// <summary>
    /// replacement class to allow porting logic from the Java version.
    /// </summary>
	public interface CharSequence
	{
		 /// <summary>
		 /// Read-only character sequence used by the text helpers.
		 /// </summary>
		 char CharAt(int index);

	     int Length();

		 CharSequence SubSequence(int start, int end);
		
    }

}
