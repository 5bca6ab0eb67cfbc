/*
 * Maps a count of active players to one of eleven reward tiers, then looks up the points paid to
 * each finishing place. The overloads that take a table count only users with a positive high
 * score and defer to the count-based methods. The methods that return a tier index feed
 * GetRewardFromTierAndPlace and GetNumberOfPlacers.
 */
using System;
using System.Linq;

namespace BradaNo.SwapDrop.Web.Contracts {
    public static class Rewards {
        /// <summary>
        /// In every table row, numPlace equals the length of rewards, and rewards[0] is first
        /// place.
        /// </summary>
        public struct Data {
            public int playerMax;
            public int numPlace;
            public int[] rewards;
            public string name;
            public Data (int max, int place, int[] points, string nm) {
                playerMax = max;
                numPlace = place;
                rewards = points;
                name = nm;
            }
        }
        /// <summary>
        /// Rows must stay in ascending playerMax order, because lookups return the first row whose
        /// playerMax is at least the player count.
        /// </summary>
        private static Data[] rewardTable = new Data[] {
            new Data(2,1,new int[]{50}, "B League"),
            new Data(5,1,new int[]{500}, "A League"),
            new Data(10,2,new int[]{600,300}, "AA League"),
            new Data(15,3,new int[]{800,400,200}, "AAA League"),
            new Data(20,4,new int[]{1000,500,200,100}, "Lead League"),
            new Data(25,5,new int[]{1200,600,300,200,100}, "Tin League"),
            new Data(30,6,new int[]{1400,700,400,200,100,100}, "Copper League"),
            new Data(35,7,new int[]{1600,800,400,300,200,100,100}, "Bronze League"),
            new Data(40,8,new int[]{1800,900,500,400,300,200,100,100}, "Silver League"),
            new Data(45,9,new int[]{2000,1000,500,400,300,200,100,100,100}, "Gold League"),
            new Data(99,10,new int[]{2200,1100,600,500,400,300,200,100,100,100}, "Platinum League")
        };
        /// <summary>
        /// For example, 12 players passes the 2, 5 and 10 rows and stops at 15, giving AAA League.
        /// Zero or negative counts get the first row. Counts above 99 fall through to the last row.
        /// </summary>
        public static Data GetRewardTier(int numActivePlayers) {
            for (int cnt = 0; cnt < rewardTable.Length; cnt++)
                if (numActivePlayers <= rewardTable[cnt].playerMax)
                    return rewardTable[cnt];
            return rewardTable[rewardTable.Length - 1];
        }
        public static int GetReward(int numActivePlayers, int place) {
            Data tier = GetRewardTier(numActivePlayers);
            // Place is 1-based, so with 12 players, place 3 pays 200 and place 4 pays 0.
            if (place >= 1 && place - 1 < tier.rewards.Length)
                return tier.rewards[place - 1];
            else
                return 0;
        }

        public static int GetRewardFromTierAndPlace(int tier, int place) {
            // Converts the 1-based place to an array index before the range checks.
            place--;
            if (tier >= 0 && tier < rewardTable.Length && place >= 0 && place < rewardTable[tier].rewards.Length)
                return rewardTable[tier].rewards[place];
            return 0;
        }

        /// <summary>
        /// Sometimes we want to know the number of placers to change the winner text if say 
        /// it was a 3 or a practice game
        /// </summary>
        public static int GetNumberOfPlacers(int tier) {
            if (tier >= 0 && tier < rewardTable.Length)
                return rewardTable[tier].numPlace;
            // A tier outside the table is treated as having one placer.
            return 1;
        }
        public static Data GetRewardTier(PokerTableResponse table) {
            // Only users with HighScore above zero count as active.
            int numActivePlayers = table.Users.Where(u => u.HighScore > 0).Count();
            return GetRewardTier(numActivePlayers);
        }

        /// <summary>
        /// Uses the same scan as GetRewardTier but returns the row index instead of the row.
        /// </summary>
        public static int GetTier(PokerTableResponse table) {
            int numActivePlayers = table.Users.Where(u => u.HighScore > 0).Count();
            for (int cnt = 0; cnt < rewardTable.Length; cnt++)
                if (numActivePlayers <= rewardTable[cnt].playerMax)
                    return cnt;
            return rewardTable.Length - 1;
        }

        public static int GetTierFromNumActivePlayers(int numActivePlayers) {
            for (int cnt = 0; cnt < rewardTable.Length; cnt++)
                if (numActivePlayers <= rewardTable[cnt].playerMax)
                    return cnt;
            return rewardTable.Length - 1;
        }

        public static int GetTotalPayout(PokerTableResponse table) {
            int tot = 0;
            Data tier = GetRewardTier(table);

            // Sums every place's reward, so 12 active players gives 800+400+200 = 1400.
            for (int cnt = 0; cnt < tier.rewards.Length; cnt++)
                tot += tier.rewards[cnt];
            return tot;
        }
        public static int GetReward(PokerTableResponse table, int place) {
            int numActivePlayers = table.Users.Where(u => u.HighScore > 0).Count();
            return GetReward(numActivePlayers, place);
        }

        private static Func<PokerTableUserResponse, bool> p;
        private static Func<PokerTableUserResponse, bool> q;
        private static Func<PokerTableUserResponse, bool> r;
    }

}
