/*
 * One list item's ID and tracking state, grouped by state when tallying.
 */
namespace NotificationDashboard
{
    public class HubItem
    {
        public int Identifier { get; set; }
        public string TrackingState { get; set; }
    }
}
