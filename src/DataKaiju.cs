/*
 * Kaiju definition data plus a win counter that starts at zero for each component and rises only
 * through incrementWin.
 */
using UnityEngine;

namespace LORVINEX
{
    [System.Serializable]
    public class InfoKaiju
    {
        public string nameLocalized;
        public string descLocalized;
        public string aiType;
        public int baseHP;
        public AudioClip bgMusic;
    }

    public class DataKaiju : MonoBehaviour
    {
        public InfoKaiju info;

        int wins;
        public int Wins
        {
            get { return wins; }
        }

        public void incrementWin()
        {
            wins++;
        }
    }
}
