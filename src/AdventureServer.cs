/*
 * Wraps adventure-progress requests for a delegate. GetAdventureFriends fetches progress, and
 * FriendsSuccessCallback groups friend ids by their current level before passing the map to the
 * delegate. UpdateAdventureData sends one level's stars and high score. The failure and
 * update-success callbacks do nothing, so the delegate hears only about a successful friend fetch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using TensServerObjects;
using TensRequests;
using EvrarioRequests;
using Evrario;

public class AdventureServer : BaseServer
{
    private IDelegate m_delegate;

    /// <summary>
    /// Because of "as", the base receives null when the delegate is not a RequestBaseBehaviour.
    /// </summary>
    public AdventureServer(IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
    {
        m_delegate = myDelegate;
    }

    public void GetAdventureFriends()
    {
        AdventureProgress.RequestAdventureProgress(new BaseOptions() { cacheTimeOut = 5000, requestGroupId = GetRequestGroup() }, FriendsFailedCallback, FriendsSuccessCallback, null);
    }

    public void FriendsSuccessCallback(ResponseObjectHandler objHandler)
    {
        Dictionary<int, List<string>> levels = new Dictionary<int, List<string>>();
        PlayerFriendCollection friends = objHandler.GetHelperObject<PlayerFriendCollection>();
        if (friends != null && friends.facebookFriendIds != null)
        {
            for (int i = 0; i < friends.facebookFriendIds.Length; i++)
            {
                string id = friends.facebookFriendIds[i];
                // Each friend's progress is looked up under the friend id plus a fixed suffix, and
                // friends without a matching object are skipped.
                PlayerAdventureProgress friendProgress = objHandler.GetHelperObject<PlayerAdventureProgress>(id + "_tens_player_adventure_progress");
                if (friendProgress != null)
                {
                    int level = friendProgress.currentLevel;
                    // For example, friends A and B on level 3 and C on level 5 give {3: [A, B], 5:
                    // [C]}.
                    if (!levels.ContainsKey(level))
                    {
                        levels.Add(level, new List<string>());
                    }
                    levels[level].Add(friendProgress.facebookId);
                }
            }
        }
        // This call also happens when no friends are found, and then it passes an empty map.
        m_delegate.GotAdventureFriends(levels);
    }

    public void FriendsFailedCallback(Hashtable error)
    {
    }


    public void UpdateAdventureData(int level, int stars, int highScore)
    {
        AdventureProgress.UpdateAdventureProgress(new AdventureProgress.UpdateAdventureProgressOptions(level, stars, highScore) { cacheTimeOut = 5000, requestGroupId = GetRequestGroup() }, UpdateFailedCallback, UpdateSuccessCallback, null);
    }

    public void UpdateSuccessCallback(ResponseObjectHandler objHandler)
    {
    }

    public void UpdateFailedCallback(Hashtable error)
    {
    }

    public interface IDelegate
    {
        void GotAdventureFriends(Dictionary<int, List<string>> friendsOnMap);
    }
}
