namespace Com.BRATEVEL.BRATEVELLib.Networking
{
    /// <summary>
    /// The purchases of one kind of item, kept in the profile and reported to Swrve:
    /// how many were bought and the bought item ids, comma separated, in order.
    /// </summary>
    public class BRATEVELSwrvePurchaseHistory
    {
        public int Total { get; set; }

        public string History { get; set; }

        public BRATEVELSwrvePurchaseHistory()
        {
            History = string.Empty;
        }

        public void SaveToHistory(string itemId)
        {
            ++Total;
            History = string.IsNullOrEmpty(History) ? itemId : History + "," + itemId;
        }
    }
}
