namespace Zenvodor.XQuest1.Panels
{
    using System;
    using System.Linq;
    using Assets.Scripts.Engine;
    using Common;
    using Domain.QuestSystem;
    using Engine;
    using Engine.Language;
    using Engine.Leaderboards;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI;

    public class QuestLeaderboardWin : BaseUIWindow
    {
        private const int MAX_SCORES = 50;

        public GameObject btnGooglePlay;

        public GameObject btnAppleCenter;

        public LeaderboardListItem playerScorePanel;

        public GameObject GridItems;

        public GameObject ItemPrefab;

        public Text txtQuestTitle;

        public Text txtNoData;

        public Text txtLoading;

        public Text txtError;

        private string leaderboardId;

        private ILeaderboard leaderboard;

        private System.Collections.Generic.List<LeaderboardListItem> listItems;

        private System.Collections.Generic.List<IScore> scores;

        protected override void Start()
        {
            base.Start();

            this.InitGUI();
        }

        private void InitGUI()
        {
            try
            {
                this.btnGooglePlay.SetActive(false);
                this.btnAppleCenter.SetActive(false);

                #if UNITY_ANDROID
                this.btnGooglePlay.SetActive(true);
                #elif UNITY_IOS
                this.btnAppleCenter.SetActive(true);
                #endif
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private void EnableUI(bool isLoading, bool isNoData, bool isError)
        {
            this.SetActive(this.txtLoading, isLoading);
            this.SetActive(this.txtNoData, isNoData);
            this.SetActive(this.txtError, isError);
        }

        public void SetQuest(QuestSystemQuest quest)
        {
            try
            {
                this.txtQuestTitle.text = this.FormatQuestTitle(quest.QuestTitle);

                this.GridItems.transform.DestroyChildren();

                this.EnableUI(true, false, false);

                this.leaderboardId = LeaderboardsHelper.GetLeaderboardId(quest);

                // load local settings score
                this.LoadLocalSettingsScore();

                if (!string.IsNullOrEmpty(this.leaderboardId))
                {
                    this.leaderboard = Social.CreateLeaderboard();
                    this.leaderboard.id = this.leaderboardId;
                    this.leaderboard.userScope = UserScope.GlobalUsers;
                    this.leaderboard.timeScope = TimeScope.AllTime;

                    this.leaderboard.LoadScores(result => this.LeaderboardScoresLoaded(result));
                }
                else
                {
                    this.EnableUI(false, true, false);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                this.EnableUI(false, false, true);
            }
        }

        private string FormatQuestTitle(string title)
        {
            var s = title;
            if (string.IsNullOrEmpty(s))
            {
                s = "???";
            }

            s = s.Replace("\\'", "'");
            return s;
        }

        private void LoadLocalSettingsScore()
        {
            try
            {
                this.playerScorePanel.gameObject.SetActive(false);

                if (XQContext.LeaderboardsLocalScores.Scores != null)
                {
                    if (XQContext.LeaderboardsLocalScores.Scores.Count > 0)
                    {
                        var lsc = XQContext.LeaderboardsLocalScores.Scores.Where(x => x.LeaderboardId == this.leaderboardId).FirstOrDefault();
                        if (lsc != null)
                        {
                            this.playerScorePanel.SetPlayerScore(lsc.ScoreValue);
                            this.playerScorePanel.gameObject.SetActive(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private void LoadLocalSocialScore()
        {
            try
            {
                if (this.leaderboard.localUserScore != null)
                {
                    // only load user if the local score belongs to this leaderboard
                    if (this.leaderboard.localUserScore.leaderboardID == this.leaderboardId)
                    {
                        Social.LoadUsers(new string[] { this.leaderboard.localUserScore.userID }, users => this.LocalUserLoaded(users));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private void LocalUserLoaded(IUserProfile[] users)
        {
            try
            {
                IUserProfile user = null;
                if (users != null)
                {
                    if (users.Length > 0)
                    {
                        user = users[0];
                    }
                }

                this.playerScorePanel.SetPlayerScore(this.leaderboard.localUserScore, user);
                this.playerScorePanel.gameObject.SetActive(true);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private void LeaderboardScoresLoaded(bool result)
        {
            try
            {
                this.scores = new System.Collections.Generic.List<IScore>();

                this.GridItems.transform.DestroyChildren();

                if (result)
                {
                    // The local user's score is known once the scores are loaded.
                    this.LoadLocalSocialScore();

                    if (this.leaderboard.scores != null && this.leaderboard.scores.Length > 0)
                    {
                        var itemsCount = Math.Min(MAX_SCORES, this.leaderboard.scores.Length);

                        var users = new string[itemsCount];
                        for (var i = 0; i < itemsCount; i++)
                        {
                            this.scores.Add(this.leaderboard.scores[i]);
                            users[i] = this.leaderboard.scores[i].userID;
                        }

                        Social.LoadUsers(users, u => this.LeaderboardUsersLoaded(u));
                    }
                    else
                    {
                        this.EnableUI(false, true, false);
                    }
                }
                else
                {
                    this.EnableUI(false, false, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                this.EnableUI(false, false, true);
            }
        }

        private void LeaderboardUsersLoaded(IUserProfile[] users)
        {
            try
            {
                var itemsCount = Math.Min(MAX_SCORES, this.leaderboard.scores.Length);

                this.listItems = new System.Collections.Generic.List<LeaderboardListItem>();
                for (var i = 0; i < itemsCount; i++)
                {
                    var s = this.scores[i];

                    var u = users.Where(x => x.id == s.userID).FirstOrDefault();

                    var go = Instantiate(this.ItemPrefab);
                    var lc = go.GetComponent<LeaderboardListItem>();
                    lc.SetPlayerScore(s, u);
                    lc.transform.SetParent(this.GridItems.transform);
                    lc.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                    this.listItems.Add(lc);
                }

                this.EnableUI(false, false, false);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                this.EnableUI(false, false, true);
            }
        }

        public void OpenSocialAchievementsClick()
        {
            try
            {
                LeaderboardsHelper.ShowLeaderboard(this.leaderboardId);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
    }
}
