/*
 * Shows a live count of unexpired hub list items per tracking state. The constructor reads the
 * startup parameters and lays out the panels, then asks SharePoint asynchronously for the current
 * user, and only that answer starts the refresh timer. Each tick queries the list synchronously on
 * the timer's thread and stores the result in _hubItems. BindData then moves to the UI thread,
 * tallies states into the shared DashboardData, and updates the labels and highlight colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.SharePoint.Client;


namespace NotificationDashboard
{
    public partial class MainPage : UserControl
    {
        ClientContext _context;
        /// <summary>
        /// Written on the timer thread and read later inside BindData's queued action, so that
        /// action sees whatever collection the field holds when it runs.
        /// </summary>
        ListItemCollection _hubItems;
        Web _web;
        User _currentUser;
        Timer _refreshTimer;
        /// <summary>
        /// Delay in milliseconds from the end of one refresh to the next; the period is always
        /// Infinite, so the timer fires once per Change call.
        /// </summary>
        int _timerValue = 30000;
        Orientation _orientation = Orientation.Horizontal;
        /// <summary>
        /// When false, the query drops items in the Ignore state and the Ignore panel is collapsed,
        /// so the Ignore count stays 0.
        /// </summary>
        bool _showIgnored = false;
        DashboardData _dashboardData = new DashboardData();

        public MainPage(System.Collections.Generic.IDictionary<string, string> initParams)
        {
            InitializeComponent();

            // Get parameters and set mode
            string value = string.Empty;
            // Any text other than true or false, in any letter case, throws FormatException here
            // and the control is not built.
            if (initParams.TryGetValue("ShowIgnored", out value))
            {
                _showIgnored = Convert.ToBoolean(value);
            }
            if (initParams.TryGetValue("Orientation", out value))
            {

                // Matched case-insensitively, so "vertical" selects Vertical; unknown text and a
                // missing key both leave Horizontal.
                switch (value.ToUpper())
                {
                    case "HORIZONTAL":
                        _orientation = Orientation.Horizontal;
                        break;
                    case "VERTICAL":
                        _orientation = Orientation.Vertical;
                        break;
                    default:
                        _orientation = Orientation.Horizontal;
                        break;
                }
            }
            ApplyUIParameters();


            _context = new ClientContext(ApplicationContext.Current.Url);
            // Created without a due time, so it stays idle until OnInitializeDataSucceeded calls
            // Change.
            _refreshTimer = new Timer(new TimerCallback(RefreshTimerEvent));   
            InitializeData();
        }

        private void ApplyUIParameters()
        {
            ignoreGrid.Visibility = (_showIgnored) ? Visibility.Visible : Visibility.Collapsed;
            mainStackPanel.Orientation = _orientation;
                     
        }

        private void InitializeData()
        {
            _web = _context.Web;
            // Only CurrentUser is requested; the query is sent asynchronously, so the constructor
            // returns before the answer arrives.
            _context.Load(_web, w => w.CurrentUser);
            _context.ExecuteQueryAsync(OnInitializeDataSucceeded, OnInitializeDataFailed);
        }

        //Need this event handler for async query
        void OnInitializeDataFailed(object sender, ClientRequestFailedEventArgs args)
        {
            
        }
        //When the asynch query returns
        void OnInitializeDataSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            _currentUser = _web.CurrentUser;
            
            // Fires at once; each refresh then arms the next one 30000 ms (30 seconds) after it
            // ends, so two never run at once. The timer only starts after the first query succeeds.
            _refreshTimer.Change(0, Timeout.Infinite);
        }


        void RefreshTimerEvent(Object stateInfo)
        {
            // Looked up by title on every tick, so if no list has this title, the query fails and
            // the catch below skips that refresh.
            List hubItemsList = _context.Web.Lists.GetByTitle("ZENTAVAN Hub Items");
            _context.Load(hubItemsList);
            CamlQuery camlQuery = new CamlQuery();
            string queryText = string.Empty;
            // Both views keep only items whose ZENTAVAN_Expiration is today or later; the second
            // also drops items whose ZENTAVAN_TrackingState is Ignore.
            if (_showIgnored)
            {
                queryText = @"<View><Query>
                                    <Where>
                                        <Geq>
                                            <FieldRef Name='ZENTAVAN_Expiration' />
                                            <Value Type='DateTime'><Today/></Value>
                                        </Geq>
                                    </Where>
                                </Query></View>";
            }
            else
            {
                queryText = @"<View><Query>
                                    <Where>
                                        <And>
                                            <Geq>
                                                <FieldRef Name='ZENTAVAN_Expiration' />
                                                <Value Type='DateTime'><Today/></Value>
                                            </Geq>
                                            <Neq>
                                                <FieldRef Name='ZENTAVAN_TrackingState' />
                                                <Value Type='Choice'>Ignore</Value>
                                            </Neq>
                                        </And>
                                    </Where>
                                </Query></View>";
            }

            camlQuery.ViewXml = queryText;
            // GetItems and the Load calls only queue work on the context; nothing is fetched until
            // ExecuteQuery.
            _hubItems = hubItemsList.GetItems(camlQuery);
            _context.Load(_hubItems);
            // Blocks this timer thread; a refresh whose query fails is skipped and the next one
            // tries again.
            try
            {
                _context.ExecuteQuery();

                // Reached only after a successful query, so a failed refresh leaves the previous
                // counts on screen.
                BindData();
            }
            catch (Exception)
            {
            }
            _refreshTimer.Change(_timerValue, Timeout.Infinite);
        }

        void BindData()
        {
            // The timer callback runs off the UI thread, so the tally and label updates are queued
            // to the Dispatcher; BeginInvoke returns at once, and the timer is re-armed without
            // waiting for them.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                List<HubItem> localHubItems = new List<HubItem>();
                HubItem hubItem;
                
                foreach (ListItem li in _hubItems)
                {
                    hubItem = new HubItem();
                    hubItem.Identifier = Convert.ToInt32(li["ID"]);
                    // An item without a tracking state gets an empty one and counts in the total only.
                    hubItem.TrackingState = Convert.ToString(li["ZENTAVAN_TrackingState"]);
                    localHubItems.Add(hubItem);
                }

                //Get Totals
                _dashboardData.ClearTotals();
                // The total counts every returned item, including states none of the branches
                // below match, so it can exceed the sum of the four counts.
                _dashboardData.TotalNumberOfItems = _hubItems.Count;

                // A state missing from this batch forms no group, which is why the totals were
                // cleared first; otherwise a count that fell to zero would keep its old value.
                // Example: states Action, Action, Monitor and empty give Action 2, Monitor 1,
                // total 4, with Ignore and None 0.
                var trackingStateGroups = from p in localHubItems
                                          group p by p.TrackingState into g
                                          select new TrackingStateCount { TrackingState = g.Key, TrackingCount = g.Count() };

                foreach (TrackingStateCount tsc in trackingStateGroups)
                {
                    // Comparisons are exact and case-sensitive, so a state spelled differently,
                    // such as action, counts only in the total.
                    if (tsc.TrackingState == "Action")
                        _dashboardData.NumberOfActionItems = tsc.TrackingCount;
                    else if (tsc.TrackingState == "Monitor")
                        _dashboardData.NumberOfMonitorItems = tsc.TrackingCount;
                    else if (tsc.TrackingState == "Ignore")
                        _dashboardData.NumberOfIgnoredItems = tsc.TrackingCount;
                    else if (tsc.TrackingState == "None")
                        _dashboardData.NumberOfNoneItems = tsc.TrackingCount;                   
                }

                lblTotalValue.Content = _dashboardData.TotalNumberOfItems.ToString();
                lblActionValue.Content = _dashboardData.NumberOfActionItems.ToString();
                lblMonitorValue.Content = _dashboardData.NumberOfMonitorItems.ToString();
                lblIgnoreValue.Content = _dashboardData.NumberOfIgnoredItems.ToString();
                lblNoneValue.Content = _dashboardData.NumberOfNoneItems.ToString();
                //Highlight
                if (_dashboardData.NumberOfActionItems > 0)
                {
                    // Setting Background to null when a count is zero removes a highlight left by
                    // an earlier refresh.
                    actionGrid.Background = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    actionGrid.Background = null;
                }
                if (_dashboardData.NumberOfMonitorItems > 0)
                {
                    monitorGrid.Background = new SolidColorBrush(Colors.Yellow);
                }
                else
                {
                    monitorGrid.Background = null;
                }

            }));

        }
    }
}
