/*
 * Subscribes to the team central loaded event when constructed; the handler then returns two
 * expander sections labelled My Work 1 and My Work 2, each with a new MyWorkSection and the same
 * two placeholder menu items, while reporting progress.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.ui.events;
using com.ibm.team.foundation.core.operationrunner;


namespace com.ibm.team.workitem.ui.teamcentral
{
  public class WorkItemTeamCentralContribution 
  {
    public WorkItemTeamCentralContribution()
    {
      // loaded listener
      ProcessUIEventMediator.DefaultInstance.TeamCentralLoaded +=  OnTeamCentralLoaded;
      
    }

    private List<ExpanderItem> OnTeamCentralLoaded( IProgressMonitor monitor )
    {
      monitor = ProgressMonitorUtil.BeginWork( monitor, "Loading My Work", 100 );
      List<ExpanderItem> expanderItems = new List<ExpanderItem>();
      List<System.Windows.Controls.MenuItem> myWorkMenuItems = new List<System.Windows.Controls.MenuItem>();
      System.Windows.Controls.MenuItem item1 = new System.Windows.Controls.MenuItem();
      item1.Header = "Dummy Menu 1";
      System.Windows.Controls.MenuItem item2 = new System.Windows.Controls.MenuItem();
      item2.Header = "Dummy Menu 2";
      // Progress advances by 20 four times, 80 of the 100 units begun, and Done then closes the
      // monitor.
      monitor.Worked( 20 );
      myWorkMenuItems.Add( item1 );
      myWorkMenuItems.Add( item2 );
      monitor.Worked( 20 );
      expanderItems.Add( new ExpanderItem( "My Work 1", myWorkMenuItems, new MyWorkSection(), 1 ) );
      monitor.Worked( 20 );
      // Both expanders receive the same menu item list instance.
      expanderItems.Add( new ExpanderItem( "My Work 2", myWorkMenuItems, new MyWorkSection(), 3 ));
      monitor.Worked( 20 );
      monitor.Done();
      return expanderItems;
    }
  }
}
