/*
 * Holds an ad placement name with the reward name and amount it grants. The values are fixed at
 * construction and read through getters.
 */
namespace Core.Ads
{
    public class AdPlacement
    {
        private string rewardName;
        private int rewardAmount;
        private string placementName;

        public AdPlacement(string placementName, string rewardName, int rewardAmount)
        {
            this.placementName = placementName;
            this.rewardName = rewardName;
            this.rewardAmount = rewardAmount;
        }

        public string getRewardName()
        {
            return rewardName;
        }

        public int getRewardAmount()
        {
            return rewardAmount;
        }

        public string getPlacementName()
        {
            return placementName;
        }

        public override string ToString()
        {
            // The three values are joined with " : ", so placement "p", reward "coins" and amount
            // 5 give "p : coins : 5".
            return placementName + " : " + rewardName + " : " + rewardAmount;
        }
    }
}
