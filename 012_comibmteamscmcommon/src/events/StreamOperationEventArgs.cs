/*
 * Event data for a stream operation, carrying the stream, its id, its repository and the
 * components involved.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.repository.common;


namespace com.ibm.team.scm.common.events
{
	public class StreamOperationEventArgs : EventArgs
	{
		public readonly StreamWorkingCopy stream;
		public readonly string streamId;
		/// <summary>
		/// Not readonly, unlike the other fields, so a handler can replace it after construction.
		/// </summary>
		public ITeamRepository repository;

		public readonly List<ComponentWorkingCopy> components = new List<ComponentWorkingCopy>();

		public StreamOperationEventArgs(StreamWorkingCopy stream)
		{
			this.stream = stream;
			// The stream must not be null, since its DTO id and repository are read at once.
			this.streamId = stream.DTO.ItemId;

			this.repository = stream.Repository;
		}

		/// <summary>
		/// Leaves stream null and components empty; handlers get only the repository and id.
		/// </summary>
		public StreamOperationEventArgs(ITeamRepository repository, string streamId)
		{
			this.repository = repository;
			this.streamId = streamId;
		}

		public StreamOperationEventArgs(StreamWorkingCopy stream, List<ComponentWorkingCopy> components)
		{
			this.stream = stream;
			this.streamId = stream.DTO.ItemId;

			this.repository = stream.Repository;

			if (components != null)
			{
				// A non-null list is stored by reference, so the caller and handlers share it;
				// null keeps the empty list.
				this.components = components;
			}
		}
	}
}
