/*
 * Supplies a date; HistoryItem.Sort uses it to order items newest first.
 */
using System;

namespace com.ibm.team.feeds.model
{
	public interface IDateProvider
	{
		DateTime GetDate();

	}
}
