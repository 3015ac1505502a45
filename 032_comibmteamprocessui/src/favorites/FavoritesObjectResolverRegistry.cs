using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dragdrop;

namespace com.ibm.team.process.ui.favorites
{
    /// <summary>
    /// Turns the stored form of a favorite (its WrapperData) of one kind back into what the
    /// favorites view needs: its icon, the wrapper object, a drag object, the action of a
    /// double-click, and refreshed tree items.
    /// </summary>
    public interface IFavoriteObjectResolver
    {
        Uri GetIconUri(WrapperData wrapperData);

        Wrapper GetWrapperObject(WrapperData wrapperData);

        RTCDragObject GetDragObject(WrapperData wrapperData);

        void ExecuteDblClickAction(WrapperData wrapperData);

        /// <summary>Brings the tree items of favorites of this kind up to date (names, icons).</summary>
        void UpdateTreeItems(List<TreeItem> treeItems);
    }

    /// <summary>
    /// The resolvers of the favorites, by the kind of part that registered them ("workitem",
    /// "workitemquery", ...). The favorites view asks every resolver in turn.
    /// </summary>
    public class FavoritesObjectResolverRegistry
    {
        public static readonly FavoritesObjectResolverRegistry DefaultInstance = new FavoritesObjectResolverRegistry();

        private readonly Dictionary<string, IFavoriteObjectResolver> resolvers = new Dictionary<string, IFavoriteObjectResolver>();

        /// <summary>Registers the resolver of a kind; a second one for the same kind replaces the first.</summary>
        public void Register(string kind, IFavoriteObjectResolver resolver)
        {
            if (kind == null || resolver == null)
            {
                return;
            }
            lock (resolvers)
            {
                resolvers[kind] = resolver;
            }
        }

        public IFavoriteObjectResolver GetResolver(string kind)
        {
            IFavoriteObjectResolver resolver;
            lock (resolvers)
            {
                return kind != null && resolvers.TryGetValue(kind, out resolver) ? resolver : null;
            }
        }

        /// <summary>All registered resolvers, in no particular order.</summary>
        public List<IFavoriteObjectResolver> GetResolvers()
        {
            lock (resolvers)
            {
                return new List<IFavoriteObjectResolver>(resolvers.Values);
            }
        }

        /// <summary>
        /// Items to add to the user's favorites (stored as their WrapperData); the favorites view
        /// listens.
        /// </summary>
        public event EventHandler<FavoritesAddedEventArgs> FavoritesAdded;

        public void AddFavorites(List<Wrapper> wrappers)
        {
            EventHandler<FavoritesAddedEventArgs> handler = FavoritesAdded;
            if (handler != null && wrappers != null && wrappers.Count > 0)
            {
                handler(this, new FavoritesAddedEventArgs(wrappers));
            }
        }

        /// <summary>The wrapper of a favorite: the first resolver that knows it (null when none does).</summary>
        public Wrapper GetWrapperObject(WrapperData wrapperData)
        {
            foreach (IFavoriteObjectResolver resolver in GetResolvers())
            {
                Wrapper wrapper = resolver.GetWrapperObject(wrapperData);
                if (wrapper != null)
                {
                    return wrapper;
                }
            }
            return null;
        }
    }

    /// <summary>Items the user added to the favorites.</summary>
    public class FavoritesAddedEventArgs : EventArgs
    {
        public FavoritesAddedEventArgs(List<Wrapper> wrappers)
        {
            Wrappers = wrappers;
        }

        public List<Wrapper> Wrappers { get; private set; }
    }
}
