/*
 * Gives repository connections and the repository client one shared place to announce connection
 * changes, so that listeners subscribe once instead of to each connection. Callers use the
 * internal On methods. Six of them raise their event directly, and OnRepositoryStateChanged picks
 * the event from the state the repository has just entered. Every path ends in Raise, which passes
 * the mediator as sender and the repository wrapped in new event args.
 */
using System;
using com.ibm.team.repository.common;

namespace com.ibm.team.repository.client.internalimpl
{
	/// <summary>
	/// The process-wide mediator of repository events; the repositories and the repository client
	/// raise them here, so a listener need not know each repository.
	/// </summary>
	public class TeamRepositoryEventMediator : ITeamRepositoryEventMediator
	{
		/// <summary>
		/// Built once during type initialization, so DefaultInstance needs no lock and every caller
		/// shares the same subscribers.
		/// </summary>
		private static readonly TeamRepositoryEventMediator instance = new TeamRepositoryEventMediator();

		public static TeamRepositoryEventMediator DefaultInstance
		{
			get { return instance; }
		}

		public event EventHandler<RepositoryOperationEventArgs> RepositoryAdded;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryIdChanged;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryRemoved;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryLoggingIn;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryLogInPhase1;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryLoggedIn;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryLoginError;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryLoginCanceled;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryAboutToLogout;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryLoggedOut;
		public event EventHandler<RepositoryOperationEventArgs> RepositoryConnectionPropertiesChanged;
		public event EventHandler<ServerRenamedEventArgs> ServerRenamed;

		internal void OnRepositoryAdded(ITeamRepository repository) { Raise(RepositoryAdded, repository); }
		internal void OnRepositoryIdChanged(ITeamRepository repository) { Raise(RepositoryIdChanged, repository); }
		internal void OnRepositoryRemoved(ITeamRepository repository) { Raise(RepositoryRemoved, repository); }
		internal void OnRepositoryLoginError(ITeamRepository repository) { Raise(RepositoryLoginError, repository); }
		internal void OnRepositoryLoginCanceled(ITeamRepository repository) { Raise(RepositoryLoginCanceled, repository); }
		internal void OnRepositoryConnectionPropertiesChanged(ITeamRepository repository) { Raise(RepositoryConnectionPropertiesChanged, repository); }

		/// <summary>
		/// Tells of the state a repository has just moved to; the login and logout states have an
		/// event each, in the order of TeamRepositoryState.
		/// </summary>
		internal void OnRepositoryStateChanged(ITeamRepository repository)
		{
			// Only these five states raise anything; STATE_INITIAL, which InvalidateRepository
			// sets, reaches no listener.
			switch (repository.State)
			{
				case TeamRepositoryState.STATE_LOGGING_IN: Raise(RepositoryLoggingIn, repository); break;
				case TeamRepositoryState.STATE_LOGIN_PHASE_1: Raise(RepositoryLogInPhase1, repository); break;
				case TeamRepositoryState.STATE_LOGGED_IN: Raise(RepositoryLoggedIn, repository); break;
				case TeamRepositoryState.STATE_LOGGING_OUT: Raise(RepositoryAboutToLogout, repository); break;
				case TeamRepositoryState.STATE_LOGGED_OUT: Raise(RepositoryLoggedOut, repository); break;
			}
		}

		/// <summary>
		/// The event is passed in as a delegate value, so the null check and the call see the same
		/// subscriber list even if a listener unsubscribes in between.
		/// </summary>
		private void Raise(EventHandler<RepositoryOperationEventArgs> handler, ITeamRepository repository)
		{
			if (handler != null)
			{
				// Handlers run synchronously on the raising thread. For example, a
				// RepositoryLoggedOut listener finishes before TeamRepository's State setter
				// returns.
				handler(this, new RepositoryOperationEventArgs(repository));
			}
		}
	}
}
