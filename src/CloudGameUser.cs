using System.Collections.Generic;
using Newtonsoft.Json;
using StandIn;

/// <summary>
/// A player's cloud record, kept on the server as this object's JSON. Friends and PublicData are
/// filled by CloudStore and are not part of the record; the server keeps Sentiment itself.
/// </summary>
public class CloudGameUser
{
    public string UserId { get; set; }
    public int NumberId { get; set; }
    /// <summary>The social id, or the device's id for an anonymous user.</summary>
    public string Account { get; set; }
    public KiiUserType UserType { get; set; }
    public string DisplayName { get; set; }
    /// <summary>A picture URL, or a local head number, or empty for the local head.</summary>
    public string HeadUrl { get; set; }
    public int AvailabeStage { get; set; }
    public int FinishedStageCount { get; set; }
    public int[] Stars { get; set; }
    public int[] Scores { get; set; }
    public int Sentiment { get; set; }
    public int ChallengeReputation { get; set; }
    public int ChallengeFriendPoint { get; set; }
    /// <summary>"id,level,id,level..."</summary>
    public string Pets { get; set; }
    public string PetInChallenge { get; set; }
    public List<string> FriendIds { get; set; }
    public Dictionary<string, int> CustomData { get; set; }

    [JsonIgnore]
    public List<CloudFriendData> Friends { get; set; }

    [JsonIgnore]
    public PublicUserData PublicData { get; set; }

    public CloudGameUser()
    {
        UserId = string.Empty;
        Account = string.Empty;
        DisplayName = string.Empty;
        HeadUrl = string.Empty;
        Stars = new int[0];
        Scores = new int[0];
        FriendIds = new List<string>();
        CustomData = new Dictionary<string, int>();
        Friends = new List<CloudFriendData>();
    }

    /// <summary>
    /// Custom data saved with the record, e.g. "Gold"; a missing key reads 0.
    /// </summary>
    public int this[string key]
    {
        get
        {
            int value;
            CustomData.TryGetValue(key, out value);
            return value;
        }
        set
        {
            CustomData[key] = value;
        }
    }

    public void ClearCustomerData(bool upload)
    {
        CustomData.Clear();
        if (upload)
        {
            CloudLoginManager.Instance.UploadUserData();
        }
    }

    /// <summary>
    /// The part of a record any player may change: Save writes it to that user's record.
    /// </summary>
    public class PublicUserData
    {
        private string m_userId;

        public int Sentiment { get; set; }

        public PublicUserData(string userId, int sentiment)
        {
            m_userId = userId;
            Sentiment = sentiment;
        }

        public void Save()
        {
            CloudLoginManager.Instance.Request(delegate
            {
                CloudServer.SaveSentiment(m_userId, Sentiment);
                return true;
            }, null, null);
        }
    }
}
