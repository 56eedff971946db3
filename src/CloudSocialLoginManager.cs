using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using StandIn;

/// <summary>
/// After a social sign-in: the platform friends who also play become the player's cloud friends.
/// </summary>
public static class CloudSocialLoginManager
{
    /// <summary>
    /// callback runs when the import is over, whether it worked or not.
    /// </summary>
    public static void ImportSocialDatas(Action callback)
    {
        CloudGameUser me = CloudLoginManager.Instance.CurrentUser;
        CloudLoginManager.Instance.Request(delegate
        {
            List<string> friendIds = new List<string>();
            SocialDatas.Instance.FriendsInsideGameList.Clear();
            foreach (SocialUser friend in SocialDatas.Instance.FriendsOutsideGameList)
            {
                string json = CloudServer.FindAccount(friend.Id);
                if (json != null)
                {
                    SocialDatas.Instance.FriendsInsideGameList.Add(friend);
                    friendIds.Add(JsonConvert.DeserializeObject<CloudGameUser>(json).UserId);
                }
            }
            me.FriendIds = friendIds;
            CloudStore.Instance.SyncFriendsDatas();
            CloudLoginManager.Instance.UploadUserData();
            return true;
        }, callback, callback);
    }
}
