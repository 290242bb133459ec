/*
 * Holds the item counts the dashboard shows, one per tracking state plus a total; ClearTotals
 * zeroes all five before each new tally.
 */
namespace NotificationDashboard
{
    public class DashboardData
    {
        public int NumberOfActionItems { get; set; }
        public int NumberOfIgnoredItems { get; set; }
        public int NumberOfMonitorItems { get; set; }
        public int NumberOfNoneItems { get; set; }
        public int TotalNumberOfItems { get; set; }

        internal void ClearTotals()
        {
            NumberOfActionItems = 0;
            NumberOfIgnoredItems = 0;
            NumberOfMonitorItems = 0;
            NumberOfNoneItems = 0;
            TotalNumberOfItems = 0;
        }
    }
}
