/// <summary>
/// A friend's progress as read from the friend's cloud record, for the heads on the map.
/// </summary>
public class CloudFriendData
{
    public string DisplayName { get; set; }
    public string HeadUrl { get; set; }
    public int AvailabeStage { get; set; }
    public int[] Stars { get; set; }
    /// <summary>A stored total; zero when the record only has Stars.</summary>
    public int TotalStars { get; set; }

    public CloudFriendData()
    {
        Stars = new int[0];
    }
}
