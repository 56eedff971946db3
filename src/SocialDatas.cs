/*
 * Keeps a static Instance, created by the static constructor, that holds the player's own social
 * record and two friend lists, both created empty.
 */
using System.Collections.Generic;

public class SocialDatas
{
    public static SocialDatas Instance;
    static SocialDatas()
    {
        Instance = new SocialDatas();
    }

    public SocialDatas()
    {
        Me = new SocialMe();
        FriendsInsideGameList = new List<SocialUser>();
        FriendsOutsideGameList = new List<SocialUser>();
    }

    public SocialMe Me { get; set; }

    public List<SocialUser> FriendsOutsideGameList { get; set; }

    public List<SocialUser> FriendsInsideGameList { get; set; }
}
