/*
 * Highlights the tree items that the server reports as occurrences of the single selected item's
 * handle. A selection event calls Update, which schedules a job to run after one second. The job
 * reads currentDTO when it runs, calls GetOccurrences, and posts the matches to the UI dispatcher,
 * where OnUpdateSameOccurrences repaints the whole tree. currentDTO is shared by these steps:
 * while a computation is pending it is non-null, so new selections only replace it. After the
 * roots are repainted it is reset to null, and Update runs again if the selection changed in the
 * meantime.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.ui
{
    public class SyncViewSameOccurrences
    {
		/// <summary>
		/// OnUpdateSameOccurrences binds to this delegate although its first parameter is an
		/// ObservableCollection&lt;TreeItem&gt;; this compiles because a TreeItem is such a
		/// collection, which is also why items can be iterated and recursed into.
		/// </summary>
		public delegate void OnUpdateSameOccurrencesHandler(TreeItem treeItemRoots, Object dto, HashSet<Occurrence> matches);

		private readonly Dispatcher uiDispatcher;
        private readonly TreeItem treeItemRoots;
		/// <summary>
		/// Most recent selected handle; null means no computation is scheduled or running, and
		/// Update only schedules a job in that state.
		/// </summary>
		private object currentDTO;

        /// <summary>
        /// Lookup key for a match: an item id plus an optional item type; the one-argument
        /// constructor leaves detail at the TreeItemType default, which is what match builds for
        /// items keyed by their own handle.
        /// </summary>
        public class Occurrence
		{
            public int id;
			public TreeItemType detail;

			public Occurrence(int id)
			{
				this.id = id;
			}

			public Occurrence(int id, TreeItemType detail)
			{
				this.id = id;
				this.detail = detail;
			}

			public override bool Equals(object obj)
			{
				if (obj == null || GetType() != obj.GetType())
				{
					return false;
				}

				Occurrence occ = (Occurrence)obj;

				return id == occ.id && detail == occ.detail;
			}

			public override int GetHashCode()
			{
				// Occurrences with equal id but different detail share a hash bucket, but Equals
				// still keeps them distinct in the set.
				return id; // ok to lose some uniqueness
			}
		}

		public SyncViewSameOccurrences(CustomTreeView treeView, Dispatcher uiDispatcher, TreeItem treeItemRoots)
        {
			this.uiDispatcher = uiDispatcher;
			this.treeItemRoots = treeItemRoots;
			treeView.SelectedItemsEvent += new CustomTreeView.SelectedItemsHandler(treeView_SelectedItemsEvent);
		}

		private void treeView_SelectedItemsEvent(Object o, CustomTreeView.SelectedItemsEventArgs e)
        {
			var treeView = (CustomTreeView)o;
			var changeSets = treeView.GetSelectedItems();

			// Any selection count other than one leaves the current highlights unchanged.
			if (changeSets.Count == 1)
			{
				var selectedItem = treeView.SelectedItem as TreeItem;
				var handle = selectedItem == null ? null : selectedItem.Handle;

				Update(handle);
			}
		}

        private void Update(object dto)
		{
			RTCTrace.Msg(TraceLevel.Info, "Executing SyncViewSameOccurrences.Update()...");

			// Must be read before the assignment below, because that assignment makes currentDTO
			// non-null for any non-null dto.
			bool wasNull = currentDTO == null;

			currentDTO = dto;

			// This is the first time the user changes the selection since the changes were computed
			if (wasNull)
			{
				var runner = new OperationRunner<Object, Object>(null);

				// Selections made within this second only overwrite currentDTO, so one server
				// request serves the last of them; selecting A and then B within the second
				// computes matches for B only.
				int delay = 1000;  // milliseconds

				OperationRunner<Object, Object>.RunWithProgress waitAndRun = null;

				if (waitAndRun == null)
				{
					waitAndRun = (obj, monitor) =>
					{
						// Snapshot of the handle actually computed, passed to the UI step so it
						// can tell whether the selection moved on.
						var dto2 = currentDTO;

						var matches = new HashSet<Occurrence>();

						try
						{
							var syncView = SyncCache.Instance.GetSyncView();

							matches = GetOccurrences(syncView, dto2, monitor);
						}
						finally
						{
							// Posted from finally so that a failed lookup still reaches the UI
							// step with an empty set, which clears highlights and resets
							// currentDTO; otherwise currentDTO would stay non-null and Update
							// would never schedule again.
							uiDispatcher.BeginInvoke(
								System.Windows.Threading.DispatcherPriority.Background,
								new OnUpdateSameOccurrencesHandler(OnUpdateSameOccurrences),
								treeItemRoots,
								dto2,
								matches);
						}

						return null;
					};
				}

				runner.Schedule(delay, waitAndRun, null, null);
			}
		}

		private void OnUpdateSameOccurrences(
			ObservableCollection<TreeItem> treeItems,
			Object dto,
			HashSet<Occurrence> matches)
		{
			foreach (var item in treeItems)
			{
				// Every item is repainted on each pass, so highlights from the previous selection
				// are cleared as well as new ones set.
				item.Background = match(item, matches) ? TreeItem.HIGHLIGHTED : TreeItem.DEFAULT;

				if (item.Count > 0)
				{
					OnUpdateSameOccurrences(item, dto, matches);
				}
			}

			// Once all changes are applied we know the computation has finished. The value of current will have changed if a new computation arrived.
			if (treeItems == treeItemRoots)
			{
				// Only the outermost call, made with the roots, reaches here, so the reset happens
				// once per repaint. Example: the job computed A while the user picked B, so
				// sameDTO is B, which differs from A; currentDTO becomes null and Update(B)
				// schedules a fresh job.
				var sameDTO = currentDTO;

				currentDTO = null;

				if (sameDTO != dto)
				{
					// resume a pending computation because currentDTO was not null
					Update(sameDTO);
				}
			}
		}

		public static HashSet<Occurrence> GetOccurrences(SyncViewDTO syncView, object dto, IProgressMonitor monitor)
        {
			// The 100 work units are split 10 for obtaining the REST client and 90 for the
			// occurrences request.
			monitor.BeginWork(FilesystemUIResources.UpdatingSameOccurrences, 100);

			try
			{
				var matches = new HashSet<Occurrence>();

				var id = TreeItemsUtil.GetId(dto);

				// An id of 0 means there is nothing to query; the empty set is returned and
				// finally still calls Done.
				if (id == 0)
				{
					return matches;
				}

				// Get occurrences from the server
				var copyArea = SyncCache.Instance.GetCopyFileArea();
				var client = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(copyArea, new SubProgressMonitor(monitor, 10));
				var parms = new ParmsSyncSameOccurrences();
				parms.id = id;
				var sameOccurrencesSyncDto = client.getSyncSameOccurrences(parms, new SubProgressMonitor(monitor, 90));

				if (sameOccurrencesSyncDto.Occurrences != null)
				{
					foreach (var occDto in sameOccurrencesSyncDto.Occurrences)
					{
						Occurrence occ;

						// Flags are tested in this order and the first true one wins, so an
						// occurrence flagged both incoming and outgoing is stored as INCOMING
						// only.
						if (occDto.Incoming)
						{
							occ = new Occurrence(occDto.Id, TreeItemType.INCOMING);
						}
						else if (occDto.Outgoing)
						{
							occ = new Occurrence(occDto.Id, TreeItemType.OUTGOING);
						}
						else if (occDto.Unresolved)
						{
							occ = new Occurrence(occDto.Id, TreeItemType.UNRESOLVED);
						}
						else if (occDto.Suspended)
						{
							occ = new Occurrence(occDto.Id, TreeItemType.SUSPENDED);
						}
						else
						{
                            // With no flag set, detail stays at its default, so this entry matches
                            // items compared by their own handle id in match.
                            occ = new Occurrence(occDto.Id);
                        }

                        matches.Add(occ);
					}
				}

				return matches;
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// For change-category items the key is the enclosing component's id plus the item's own
		/// type; other items with a handle are keyed by the handle's id alone, and items without a
		/// handle never match.
		/// </summary>
		private static bool match(TreeItem item, HashSet<Occurrence> matches)
		{
			Occurrence occ = null;

			if (item.Type == TreeItemType.OUTGOING
			    || item.Type == TreeItemType.OUTGOING_GROUP_DIS
			    || item.Type == TreeItemType.INCOMING
                || item.Type == TreeItemType.SUSPENDED
                || item.Type == TreeItemType.UNRESOLVED)
			{
				// Find the parent to find the id (already set but not in all cases)
				ComponentSyncDTO compDto = item.FindHandleOfType<ComponentSyncDTO>();

				// With no ComponentSyncDTO ancestor the id falls back to 0.
				int id2 = compDto == null ? 0 : TreeItemsUtil.GetId(compDto);

				occ = new Occurrence(id2, item.Type);
			}
			else if (item.Handle != null)
			{
				int id = TreeItemsUtil.GetId(item.Handle);

				occ = new Occurrence(id);
			}

			return occ != null && matches.Contains(occ);
		}

		public static Color GetSameOccurrencesColor()
		{
			var front = SystemColors.HighlightColor;
			var back = SystemColors.WindowColor;

			// 20 percent of the selection highlight over 80 percent of the window background,
			// fully opaque.
			return Blend(front, back, 20);
		}

		private static Color Blend(Color color1, Color color2, int ratio)
		{
			var r = Blend(color1.R, color2.R, ratio);
			var g = Blend(color1.G, color2.G, ratio);
			var b = Blend(color1.B, color2.B, ratio);

			return Color.FromArgb(255, r, g, b);
		}

		private static byte Blend(int v1, int v2, int ratio)
		{
			// Weighted average with integer truncation; for v1 51, v2 255 and ratio 20: (1020 +
			// 20400) / 100 = 214.
			int val = (ratio * v1 + (100 - ratio) * v2) / 100;

			return (byte)Math.Min(255, val);
		}
	}
}
