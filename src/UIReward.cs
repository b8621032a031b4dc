/*
 * Reward popup that is shown only when it is given a "rewardinfo" entry of type
 * DataLevelRewards.RewardInfo, filling the name label from that entry's localized name and the
 * sprite from its atlas and icon. A missing label, missing parameters or missing info returns
 * before base.Show is called.
 */
using System.Collections;

namespace LORVINEX
{
    public class UIReward : UIBase
    {
        public UILabel lblRewardName;
        public UISprite spriteReward;

        public override void Show(Hashtable param)
        {
            if (lblRewardName == null || param == null)
            {
                return;
            }

            if (!param.ContainsKey("rewardinfo"))
            {
                return;
            }

            DataLevelRewards.RewardInfo info = param ["rewardinfo"] as DataLevelRewards.RewardInfo;

            if (info == null)
            {
                return;
            }

            lblRewardName.text = Util.GetLoc(info.GetLocName());
            spriteReward.atlas = info.GetAtlas();
            spriteReward.spriteName = info.GetIcon();

            base.Show(param);
        }
    }
}
