/*
 * Picks a player's personal target: ramp entries are checked in order and the first whose
 * daysRemaining is at most the days left on joining wins, else 1000; e.g. 10 days against entries
 * 14 then 7 gives 7's target.
 */
using Evrario;
using System.Linq.Expressions;

namespace TensServerObjects
{
    public static class CompetitionSettingsExtensions
    {
        private const int PERSONAL_GOAL_FALLBACK = 1000;
        public static int GetPersonalTarget(this TensGameSettings.CompetitionSettings obj, int daysRamainingOnJoin)
        {
            int target = PERSONAL_GOAL_FALLBACK;
            foreach (var settings in obj.personalRampSettings)
            {
                if(daysRamainingOnJoin >= settings.daysRemaining)
                {
                    target = settings.tensRequired;
                    break;
                }
            }
            
            return target;
        }
    }
}
