/*
 * Holds one friend ranking row: rank, name, score text, user id and the label that shows the rank.
 */
using UnityEngine;
using LORVINEX;

namespace LORVINEX
{
    public class DataFriendEntry : MonoBehaviour
    {
        public int ranking;
        public string nameVal;
        public string score;
        public UILabel lblRank;
        public string userId;
    }
}
