using System;
using System.Linq;
using Newtonsoft.Json;
using StandIn;

/// <summary>
/// Other players' records (profiles, friends on the map) and the local save of progress.
/// </summary>
public class CloudStore
{
    public static readonly CloudStore Instance = new CloudStore();

    /// <summary>
    /// userAction runs only when the user was read; PublicData is filled only when asked for.
    /// </summary>
    public void GetOtherUserInfo(string userId, bool isReadPublicData, Action<CloudGameUser> userAction)
    {
        CloudLoginManager.Instance.Request(delegate
        {
            string json = CloudServer.GetUser(userId);
            if (json == null)
            {
                return false;
            }
            CloudGameUser user = JsonConvert.DeserializeObject<CloudGameUser>(json);
            if (isReadPublicData)
            {
                user.PublicData = new CloudGameUser.PublicUserData(user.UserId, user.Sentiment);
            }
            userAction(user);
            return true;
        }, null, null);
    }

    /// <summary>
    /// Reads the current user's friends' records into CurrentUser.Friends.
    /// </summary>
    public void SyncFriendsDatas()
    {
        CloudGameUser me = CloudLoginManager.Instance.CurrentUser;
        CloudLoginManager.Instance.Request(delegate
        {
            me.Friends = me.FriendIds.Select(id => CloudServer.GetUser(id)).Where(json => json != null)
                .Select(json => JsonConvert.DeserializeObject<CloudFriendData>(json)).ToList();
            return true;
        }, null, null);
    }

    /// <summary>
    /// Wipes the whole local save, so the next load starts as a new player on a new device user.
    /// </summary>
    public void ClearLocalProgress()
    {
        DB.DeleteAll();
    }
}
