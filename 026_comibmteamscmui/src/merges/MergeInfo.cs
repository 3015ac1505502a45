/*
 * Computes and holds the lane layout of one row in a merge history graph, linked to its
 * neighbouring rows. ComputeFirstRow builds the top row from a change's before states and fills
 * the caller's list with one state per lane. ComputePredecessorRow builds the row that follows
 * this one from such a list, reusing freed lanes, and rewrites a second list with the new per-lane
 * states. Each constructor sets the previous link of the row passed in, forming a doubly linked
 * chain that MergeGraphConverter reads while drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.merges
{
  public sealed class MergeInfo
  {
    /// <summary>
    /// Lane of each before state of the change, in the change's order.
    /// </summary>
    private int[] merges;
    /// <summary>
    /// branches[k] holds the index in the incoming state list that lane k carries on from, or -1;
    /// the converter joins lane k to lane branches[k].
    /// </summary>
    public int[] branches;
    /// <summary>
    /// Lane holding this row's change; -1 when there is none.
    /// </summary>
    public int currentBranch;
    /// <summary>
    /// Lane of the before state equal to the change's after state, or -1.
    /// </summary>
    private int unchangedMerge;
    /// <summary>
    /// Row this one was computed from; the constructor points that row's previous link back at this
    /// one.
    /// </summary>
    private MergeInfo next;
    private MergeInfo previous;

    public MergeInfo(MergeInfo next, int currentBranch, int[] merges, int[] branches, int unchangedMerge)
    {
      this.currentBranch = currentBranch;
      this.merges = merges;
      this.branches = branches;
      this.next = next;
      if (next != null)
      {
        next.setPreviousInHistory(this);
      }
      this.unchangedMerge = unchangedMerge;
    }

    public int getUnchangedMerge()
    {
      return this.unchangedMerge;
    }

    public MergeInfo getNextInHistory()
    {
      return this.next;
    }

    public MergeInfo getPreviousInHistory()
    {
      return this.previous;
    }

    public void setPreviousInHistory(MergeInfo previous)
    {
      this.previous = previous;
    }

    public int[] getMerges()
    {
      return this.merges;
    }

    public int[] getBranches()
    {
      return this.branches;
    }

    public int getCurrentBranch()
    {
      return this.currentBranch;
    }

    /// <summary>
    /// Example: before states ["a","b"] with after state "b" give merges [0,1], unchangedMerge 1,
    /// current lane 0 and no branches.
    /// </summary>
    public static MergeInfo ComputeFirstRow(ArrayList outputStates, IMergeStates change)
    {
      if (change == null)
      {
        // Without a change the row is a single lane 0 that continues into lane 0.
        return new MergeInfo(null, 0, new int[] { }, new int[] { 0 }, -1);
      }
      string currentRevisionId = change.GetAfterState();
      string[] changeLogs = change.GetBeforeStates() ?? new string[0];
      // The caller's list is cleared and refilled so lane i holds before state i.
      outputStates.Clear();
      outputStates.AddRange(changeLogs);
      int[] merges = new int[changeLogs.Length];
      int unchangedMerge = -1;
      int i = 0;
      foreach (var changeLog in changeLogs)
      {
        merges[i] = i;
        if (changeLog.Equals(currentRevisionId))
        {
          //We found the merge
          unchangedMerge = i;
        }
        i++;
      }
      return new MergeInfo(null, 0, merges, new int[] { }, unchangedMerge);
    }

    /// <summary>
    /// Example: incoming ["a","b"] with a change whose after state is "a" and before states ["c"]
    /// gives position 0. Lane 0 is freed and taken by "c", "b" stays in lane 1, mergeValues is [0],
    /// branches is [-1,1], and the list is rewritten to ["c","b"].
    /// </summary>
    public MergeInfo ComputePredecessorRow(ArrayList beforeStatesList, ArrayList afterStatesList, IMergeStates change)
    {
      // Without a change the row has no current lane, so no dot or merge lines are drawn for it.
      if (change == null)
      {
        List<int> branchList = new List<int>();

        int count = 0;
        foreach (var next in afterStatesList)
        {
          if (next != null)
            branchList.Add(count);
        }

        return new MergeInfo(this, -1, new int[] { }, branchList.ToArray(), -1);
      }

      // Maps each live state to its incoming lane; null entries mark free lanes, queued in
      // ascending order.
      Hashtable lineToIndex = new Hashtable();
      LinkedList<int> deletedLines = new LinkedList<int>();

      int index = 0;
      foreach (var afterState in afterStatesList)
      {
        if (afterState != null)
          lineToIndex[afterState] = index;
        else
          deletedLines.AddLast(index);
        index++;
      }

      var beforeStates = change.GetBeforeStates() ?? new String[0];
      var repBefore = change.GetAfterState();

      // States still needing a lane: every live incoming state except the change's own result,
      // plus the change's before states.
      HashSet<string> toProcess = new HashSet<string>();
      foreach (string next in afterStatesList)
      {
        toProcess.Add(next);
      }
      toProcess.Remove(repBefore);

      foreach (var next in beforeStates)
      {
        toProcess.Add(next);
      }

      toProcess.Remove(null);

      //Ok we now have all the lines, find where they are/need to go
      int position = -1;
      // First index for a brand new lane at the right edge.
      int nextPositionInLine = afterStatesList.Count;
      // The change's lane is the lane already holding its result; failing that, the lowest freed
      // lane, and only then a new lane.
      if (lineToIndex.ContainsKey(repBefore))
      {
        position = (int)lineToIndex[repBefore];
      }
      else
      {
        if (deletedLines.Count == 0)
        {
          position = nextPositionInLine;
          nextPositionInLine++;
        }
        else
        {
          position = deletedLines.First.Value;
          deletedLines.RemoveFirst();
        }
        lineToIndex[repBefore] = position;
      }

      int unchangedIndex = -1;
      // The result still needs a lane only if it is also one of its own before states, which makes
      // it the unchanged merge; otherwise its lane is freed.
      if (toProcess.Contains(repBefore))
      {
        unchangedIndex = position;
      }
      else
      {
        // Pushed to the front so the next new state reuses this lane first.
        deletedLines.AddFirst(position);
      }

      Hashtable temporaryMap = new Hashtable();
      // Each state keeps its incoming lane if it had one, else takes the first freed lane, else a
      // new lane.
      foreach (var next in toProcess)
      {
        int val = 0;
        if (next != null && lineToIndex.ContainsKey(next))
        {
          val = (int)lineToIndex[next];
        }
        else
        {
          if (deletedLines.Count == 0)
          {
            val = nextPositionInLine;
            nextPositionInLine++;
          }
          else
          {
            val = deletedLines.First.Value;
            deletedLines.RemoveFirst();
          }
        }

        if (next != null)
          temporaryMap[next] = val;
      }



      List<int> mergeValues = new List<int>();
      // A before state missing from temporaryMap would unbox null and throw here.
      foreach (var next in beforeStates)
      {
        mergeValues.Add((int)temporaryMap[next]);
      }

      // Sized to every lane in use after allocation, each starting at -1 for lanes that carry
      // nothing on from the incoming list.
      int[] branches = new int[nextPositionInLine];
      for (int i = 0; i < branches.Length; i++)
      {
        branches[i] = -1;
      }

      var localCount = 0;
      foreach (var next in afterStatesList)
      {
        var val = 0;
        if (next != null && temporaryMap.ContainsKey(next))
        {
          val = (int)temporaryMap[next];
          var valueToWrite = val;
          if (valueToWrite != -1)
            branches[valueToWrite] = localCount;
        }
        localCount++;
      }


      string[] output = new string[nextPositionInLine];
      localCount = 0;
      for (; localCount < output.Length; localCount++)
        output[localCount] = null;
      // Builds the new per-lane state list; lanes left null are free for the next call.
      foreach (var next in temporaryMap.Keys)
      {
        localCount = (int)temporaryMap[next];
        if (localCount != -1)
          output[localCount] = (string)next;
      }

      beforeStatesList.Clear();
      foreach (var next in output)
      {
        beforeStatesList.Add(next);
      }
      return new MergeInfo(this, position, mergeValues.ToArray(), branches, unchangedIndex);
    }
  }
}
