// Stand-in for the Facebook leaderboard reply (FBLeaderboardData): the shape of the Graph scores JSON that JsonUtility fills.
using System;

[Serializable]
public class FBLeaderboardData
{
    [Serializable]
    public class User
    {
        public string id;
        public string name;
    }

    [Serializable]
    public class Data
    {
        public int score;
        public User user;
    }

    public Data[] data;
}
