/*
 * Extension methods reading competition state: started and finished are judged from start and the
 * remaining milliseconds, and the score and winner helpers read the teams array, returning 0 or
 * null when the data does not fit.
 */
namespace TensServerObjects
{
    public static class CompetitionExtensions
    {
        public static bool GetHasFinished(this Competition obj)
        {
            // Finished needs a nonzero start and no time left; a start of 0 counts as not finished
            // even with msRemaining 0.
            if(obj.start > 0 && obj.msRemaining == 0)
            {
                return true;
            }

            return false;
        }

        public static bool GetHasStarted(this Competition obj)
        {
            if (obj.msRemaining > 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsWinningTeam(this Competition obj, string teamID)
        {
            string winningID = GetWinningTeamID(obj);
            return winningID == teamID;
        }

        public static string GetWinningTeamID(this Competition obj) 
        {
            string winningTeamID = null;

            // Only two-team competitions have a winner, and a tie goes to the second team; e.g.
            // scores 5 and 5 return teams[1].
            if (obj.teams != null && obj.teams.Length == 2)
            {
                if (obj.teams[0].score > obj.teams[1].score)
                {
                    winningTeamID = obj.teams[0].teamID;
                }
                else
                {
                    winningTeamID = obj.teams[1].teamID;
                }
            }

            return winningTeamID;
        }

        public static int GetScore(this Competition obj, int teamIndex)
        {
            // Only the team count is checked, so teamIndex must be 0 or 1.
            if (obj.teams != null && obj.teams.Length == 2)
            {
                return obj.teams[teamIndex].score;
            }

            return 0;
        }

        public static int GetScore(this Competition obj, string teamID)
        {
            if (obj.teams != null)
            {
                foreach(var team in obj.teams)
                {
                    if(team.teamID == teamID)
                    {
                        return team.score;
                    }
                }
            }

            return 0;
        }
    }
}
