/*
 * Picks a random mystery-box prize using weights read from Swrve resources. MysteryBoxPercentages
 * holds PercentageID<n> entries of weight and type, and each type's <Type>Percentages resource
 * holds ChanceValue<n> entries of weight and amount. GetRandomPrize rebuilds these tables on every
 * call, then makes two weighted draws: one for the prize type and one for that prize's amount. Any
 * exception while loading gives the default PrizeResult instead.
 */
using UnityEngine;
using Swrve;
using Swrve.ResourceManager;
using System;
using System.Collections.Generic;

namespace LORVINEX
{
    public class DataBoxPrize : ScriptableObject
    {
        public Prize[] prizes;

        [Serializable]
        public class WeightAmount
        {
            public float weight;
            public int amount;
        }
        [Serializable]
        public class Prize
        {
            public float weight;
            public PrizeType type = PrizeType.Coins;
            public WeightAmount[] values;

            /// <summary>
            /// Weighted pick using running totals. Example: weights 1 and 3 (total 4) with a roll
            /// of 2.5 pass 1 and stop under 4, so the second amount is returned. Returns 0 if no
            /// running total is reached, for example when values is empty.
            /// </summary>
            public int GetRandomAmount()
            {
                float total = 0f;
                foreach(WeightAmount w in this.values)
                {
                    total += w.weight;
                }

                float rand = UnityEngine.Random.Range(0f,total);
                Util.Log("Random number " + rand + " out of " + total);

                total = 0f;
                foreach (WeightAmount w in this.values)
                {
                    total += w.weight;
                    if (rand < total)
                        return w.amount;
                }
                return 0;
            }
        }

        /// <summary>
        /// Default result: 100 coins, returned when loading fails or when no prize is drawn.
        /// </summary>
        public class PrizeResult
        {
            public PrizeType type = PrizeType.Coins;
            public int amount = 100;
        }

        static DataBoxPrize loadMysteryBoxSwrveVariables()
        {
            DataBoxPrize prizeData = new DataBoxPrize();
            string percentsResource = "MysteryBoxPercentages";
            string percentID = "PercentageID";
            string prizeValuePrefix = "ChanceValue";
            try
            {
                SwrveResourceManager resMan = SwrveComponent.Instance.SDK.ResourceManager;
                SwrveResource prizePercentages = resMan.GetResource(percentsResource);
                List<string> values = new List<string>();
                // Entries are split on spaces, commas or newlines with empty parts dropped, so
                // "10, 2" becomes "10" and "2".
                string[] splitter = new string[]{" ", ",", "\n"};

                
                prizeData.prizes = new Prize[prizePercentages.Attributes.Count - 5];
                int prizeCount = 0;
                UnityEngine.Debug.LogError("Found " + prizeData.prizes.Length);
                // Indices run from 0 to Attributes.Count-1; a missing PercentageID<i> is skipped,
                // and each entry that is found goes into slot i.
                for (int i = 0; i < prizePercentages.Attributes.Count; i++)
                {
                    string indexID = percentID + i.ToString();
                    if (prizePercentages.Attributes.ContainsKey(indexID))
                    {
                        string value = prizePercentages.Attributes[indexID];
                        string[] splitValue = value.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                        Prize p = new Prize();
                        // The first token is the weight and the second is the PrizeType as an
                        // integer; a parse failure throws and is caught below.
                        p.weight = float.Parse(splitValue[0]);
                        p.type = (PrizeType)(int.Parse(splitValue[1]));
                        prizeData.prizes[i] = p;
                        prizeCount++;
                    }
                }

                for (int i = 0; i < prizeCount; i++)
                {
                    Prize currPrize = prizeData.prizes[i];
                    string resourceName = string.Empty;
                    // Builds the per-type resource name, for example Gems gives "GemsPercentages";
                    // a type not listed here gives just "Percentages".
                    switch(currPrize.type)
                    {
                        case PrizeType.Coins:
                            resourceName = "Coins";
                            break;
                        case PrizeType.Gems:
                            resourceName = "Gems";
                            break;
                        case PrizeType.Item:
                            resourceName = "Item";
                            break;
                        case PrizeType.None:
                            resourceName = "None";
                            break;
                        case PrizeType.Physical:
                            resourceName = "Physical";
                            break;
                    }

                    resourceName += "Percentages";

                    SwrveResourceManager resManager = SwrveComponent.Instance.SDK.ResourceManager;
                    SwrveResource indivPrizePerc = resManager.GetResource(resourceName);
                    currPrize.values = new WeightAmount[indivPrizePerc.Attributes.Count - 5];
                    UnityEngine.Debug.LogError("Found " + currPrize.values.Length);

                    for (int j = 0; j < indivPrizePerc.Attributes.Count; j++)
                    {
                        string indexID = prizeValuePrefix + j.ToString();
                        if (indivPrizePerc.Attributes.ContainsKey(indexID))
                        {
                            string value = indivPrizePerc.Attributes[indexID];
                            string[] splitValue = value.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                            UnityEngine.Debug.LogError(indexID + " : " + splitValue[0] + ", " + splitValue[1]);
                            WeightAmount w = new WeightAmount();
                            w.weight = float.Parse(splitValue[0]);
                            w.amount = int.Parse(splitValue[1]);
                            currPrize.values[j] = w;
                        }
                    }  
                }
            }
            catch (Exception e)
            {
                // Returning null makes GetRandomPrize fall back to the default result.
                Debug.LogError("Something went wrong trying to get mysterybox values from Swrve :" + e.ToString());
                return null;
            }
            return prizeData;
        }

        public static PrizeResult GetRandomPrize()
        {
            DataBoxPrize data = DataBoxPrize.loadMysteryBoxSwrveVariables();
            if (data == null)
            {
                return new PrizeResult();
            }
            PrizeResult result = new PrizeResult();
            float total = 0f;
            foreach (Prize prize in data.prizes)
            {
                total += prize.weight;
            }
            // Same running-total draw as GetRandomAmount; if no total passes the roll, the result
            // keeps its default of 100 coins.
            float rand = UnityEngine.Random.Range(0f, total);
            total = 0f;
            foreach (Prize prize in data.prizes)
            {
                total += prize.weight;
                if (rand < total)
                {
                    result.type = prize.type;
                    result.amount = prize.GetRandomAmount();
                    break;
                }
            }
            return result;
        }
    }
}
