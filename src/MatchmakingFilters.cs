/*
 * Builds the MstProperties filter sets that describe the local player when looking for rooms, with
 * one set for browsing, one for custom rooms and one built from a RoomInfo. Each set adds a
 * partySize value when the player's party has two or more members. Each set also adds a "newbie"
 * key from the "Matches" user attribute when the played match count is below the serialized
 * threshold or is missing. The browsing set and the ranked RoomInfo set add the player's current
 * rating group name from RatingInfo. Each call returns a new MstProperties object, and nothing is
 * kept between calls.
 */
using MasterServerToolkit.MasterServer;
using UnityEngine;
using Xsolla.Demo;
using Xsolla.UserAccount;

[CreateAssetMenu(fileName = "MatchmakingFilters", menuName = "SO/MatchmakingFilters", order = 51)]
public class MatchmakingFilters : ScriptableObject
{
    private const string _logStart = "[MatchmakingFilters]";
    /// <summary>
    /// A player whose "Matches" value parses below this number is tagged "newbie". For example,
    /// with 5, a player at 4 matches is tagged and a player at 5 is not.
    /// </summary>
    [SerializeField] private int _newbieMatchThreshold;
    [SerializeField] private RatingInfo _ratingInfo;

    public MstProperties CreateForBrowsing()
    {
        MstProperties props = new MstProperties();
        // A key added with no value acts as a flag marking the search as browsing.
        props.Add("browsing");
        props.Add("mst.roomIsPublic", true);

        if (PlayerParty.ExistsAndInitialized)
        {
            int playersAmount = PlayerParty.Instance.PlayersCount;
            // A solo player, or a party that is absent or not initialized, adds no partySize key.
            if (playersAmount > 1)
            {
                props.Add("partySize", playersAmount);
            }
        }

        // Browsing accepts both ranked and unranked rooms through the "ANY" value.
        props.Add("ranked", "ANY");

        if (UserAttributes.IsExist)
        {
            props.Add("rankGroup", _ratingInfo.GetCurrentGroup().Name);

            UserAttribute attribute = UserAttributes.Instance.GetAttribute("Matches", out UserAttributes.AttributesError _);

            // With no "Matches" attribute stored, the player counts as having played no matches
            // and is tagged newbie.
            if (attribute is null)
            {
                props.Add("newbie");
            }
            else
            {
                // int.Parse throws if the stored value is not an integer string, and the exception
                // leaves this method.
                if (int.Parse(attribute.value) < _newbieMatchThreshold)
                {
                    props.Add("newbie");
                }
            }
        }
        return props;
    }

    public MstProperties CreateForCustom()
    {
        MstProperties props = new MstProperties();
        props.Add("mst.roomIsPublic", true);
        // Custom rooms are filtered as public and also carry the mst.roomWasPrivate flag. No
        // ranked or rankGroup keys are added in this set.
        props.Add("mst.roomWasPrivate");
        
        if (PlayerParty.ExistsAndInitialized)
        {
            int playersAmount = PlayerParty.Instance.PlayersCount;
            if (playersAmount > 1)
            {
                props.Add("partySize", playersAmount);
            }
        }
        
        if (UserAttributes.IsExist)
        {
            UserAttribute attribute = UserAttributes.Instance.GetAttribute("Matches", out UserAttributes.AttributesError _);

            if (attribute is null)
            {
                props.Add("newbie");
            }
            else
            {
                if (int.Parse(attribute.value) < _newbieMatchThreshold)
                {
                    props.Add("newbie");
                }
            }
        }
        return props;
    }

    public MstProperties CreateFor(RoomInfo roomInfo, GamesToExclude gamesToExclude, bool onlyJoin)
    {
        MstProperties props = new MstProperties();

        // Quick rooms get no roomMode filter and are tagged "quick" further down instead.
        if (!roomInfo.IsQuick)
        {
            props.Add("roomMode", roomInfo.ModeFilter());
        }
        props.Add("mst.roomIsPublic", roomInfo.IsPublic);

        // A private room is only matched by exact name when joining.
        if (!roomInfo.IsPublic && onlyJoin)
        {
            Logger.Log(_logStart + " Adding " + roomInfo.Name + " name to filters!");
            props.Add("mst.roomName", roomInfo.Name);
            props.Set("mst.roomIsPublic", false);
        }

        if (PlayerParty.ExistsAndInitialized)
        {
            int playersAmount = PlayerParty.Instance.PlayersCount;
            if (playersAmount > 1)
            {
                props.Add("partySize", playersAmount);
            }
        }

        // Ranked keys apply only to non-quick rooms whose modes include ranked. With more than one
        // mode, "ANY" lets ranked and unranked rooms both match, and with a single mode the bare
        // "ranked" flag is used.
        if (!roomInfo.IsQuick && roomInfo.HasRanked())
        {
            if (roomInfo.ModesInfo.Count > 1)
            {
                props.Add("ranked", "ANY");   
            }
            else
            {
                props.Add("ranked");
            }
            props.Add("rankGroup", _ratingInfo.GetCurrentGroup().Name);
        }

        if (roomInfo.IsQuick)
        {
            props.Add("quick");
        }

        // Private rooms are never tagged newbie, whatever the player's match count.
        if (roomInfo.IsPublic && UserAttributes.IsExist)
        {
            UserAttribute attribute = UserAttributes.Instance.GetAttribute("Matches", out UserAttributes.AttributesError _);

            if (attribute is null)
            {
                props.Add("newbie");
            }
            else
            {
                if (int.Parse(attribute.value) < _newbieMatchThreshold)
                {
                    props.Add("newbie");
                }
            }
        }

        // A null or empty address string adds no gamesToExclude key.
        string excluded = gamesToExclude.Addresses();
        if (!string.IsNullOrEmpty(excluded))
        {
            props.Add("gamesToExclude", excluded);
        }

        return props;
    }
}
