/*
 * Pairs a tracking state with how many fetched items carry it.
 */
namespace NotificationDashboard
{
    public class TrackingStateCount
    {
        public string TrackingState { get; set; }
        public int TrackingCount { get; set; }
    }
}
