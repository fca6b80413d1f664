/*
 * Fills one leaderboard row's two texts, either from a social-platform score plus the profile
 * loaded for it, or from a locally stored value shown with a localized label. Any exception while
 * formatting or assigning is logged, and the row keeps whatever text it already showed.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using Zenvodor.XQuest1.Engine.Language;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI;

    public class LeaderboardListItem : MonoBehaviour
    {
        public Text txtPlayerName;

        public Text txtScore;

        public void SetPlayerScore(IScore score, IUserProfile user)
        {
            try
            {
                // A null score leaves both texts unchanged.
                if (score != null)
                {
                    // Rank and value use a grouped format, so a rank of 1234 shows as "1,234" and
                    // the row reads "1,234. name".
                    var rankStr = score.rank.ToString("#,##0");
                    // When no profile was found for the score, the raw user id is shown in place
                    // of a name.
                    var userStr = user == null ? score.userID : user.userName;

                    var txt = rankStr + ". " + userStr;

                    this.txtPlayerName.text = txt;
                    this.txtScore.text = score.value.ToString("#,##0");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        public void SetPlayerScore(long value)
        {
            try
            {
                this.txtScore.text = value.ToString("#,##0");
                this.txtPlayerName.text = XRes.GetString("leaderboardLocalScore");
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }
    }
}
