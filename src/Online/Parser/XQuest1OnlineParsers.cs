/*
 * Turns raw server reply strings into typed result objects, with one parser class per request.
 * Each ParseResult creates its result and first runs CommonParser.ParseHttpResult to reject empty
 * or oversized replies. If no error is set, it then runs CommonParser.ParseResult to map the
 * shared error replies, and only after that checks its own reply codes or data. Replies use '|'
 * between records and '#' between fields. Success sets IsOk; failure sets HasError and an
 * ErrorMessage built from localized strings through XRes.
 */
using System;
using System.Text;
using System.Globalization;

using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Online.Entity;

namespace Zenvodor.XQuest1.Online.Parser
{
    public class CommonParser
    {
        /// <summary>
        /// Flags two transport-level failures on result: null or empty contents, and contents
        /// longer than maxResponseSize characters. Both get the same localized message with a
        /// different code suffix. Contents are returned unchanged either way, and callers decide
        /// whether to continue by checking HasError.
        /// </summary>
        public static string ParseHttpResult(string contents, BaseResult result, int maxResponseSize)
        {
            if (String.IsNullOrEmpty(contents))
            {
                result.HasError = true;
                result.ErrorMessage = XRes.GetString("onlineConnectionError") + Environment.NewLine + "(ERRER01)";
            }
            else if (contents.Length > maxResponseSize)
            {
                result.HasError = true;
                result.ErrorMessage = XRes.GetString("onlineConnectionError") + Environment.NewLine + "(ERREX01)";
            }
            return contents;
        }

        /// <summary>
        /// Maps the reply codes shared by all requests. "996", "997" and "998" give a server error
        /// and put the code in both ErrorCode and the message; "999" gives a parameters error. Any
        /// other content leaves result untouched, so callers must test HasError before checking
        /// their own codes. Content must not be null here; callers only get this far after
        /// ParseHttpResult has found it non-empty.
        /// </summary>
        public static void ParseResult(string content, BaseResult result)
        {
            if (content == "998" || content == "997" || content == "996")
            {
                result.HasError = true;
                result.ErrorCode = content;
                result.ErrorMessage = XRes.GetString("onlineServerError") + "(" + content + ")";
            }
            else if (content == "999")
            {
                result.HasError = true;
                result.ErrorCode = content;
                result.ErrorMessage = XRes.GetString("onlineParamsError");
            }
            else if (content.StartsWith("XXX"))
            {
                //corpo: 'XXX#' + mensagem
                result.HasError = true;
                // Only the text between the first and second '#' becomes the message. For example,
                // "XXX#Bad name" gives "Bad name" and "XXX#a#b" gives "a". This branch sets no
                // ErrorCode.
                string[] s = content.Split(new string[] { "#" }, StringSplitOptions.None);
                if (s.Length >= 2)
                {
                    result.ErrorMessage = s[1];
                }
                else
                {
                    // A reply that starts with "XXX" but has no '#' still counts as an error, with
                    // a generic server message.
                    result.ErrorMessage = XRes.GetString("onlineServerError") + "(!777!)";
                }
            }
        }
    }

    /// <summary>
    /// Treats only the reply "1" as success; any other reply that passed the common checks is a
    /// server error. Replies longer than 500 characters are rejected.
    /// </summary>
    public class DeleteDownloadParser
    {
        public static DeleteDownloadResult ParseResult(string content)
        {
            var result = new DeleteDownloadResult();
            CommonParser.ParseHttpResult(content, result, 500);
            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if (!result.HasError)
                {
                    if (content == "1")
                    {// OK
                        result.IsOk = true;
                    }
                    else
                    {
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineServerError");
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Allows replies up to 1,000,000 characters, because a successful reply carries the level data
    /// itself.
    /// </summary>
    public class GetLevelParser
    {
        public static GetLevelResult ParseResult(string content)
        {
            GetLevelResult result = new GetLevelResult();
            CommonParser.ParseHttpResult(content, result, 1000000);
            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if (!result.HasError)
                {
                    if (content == "4")
                    {//NOT FOUND
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineQuestNotFoundError");
                    }
                    else if (content == "5")
                    {//EMPTY
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineServerError");
                    }
                    else
                    {//QUEST
                        // Any reply other than the listed codes is taken as the level data and
                        // stored as the raw string, without parsing.
                        result.LevelContents = content;
                        result.IsOk = true;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Works like the delete parser, but an unexpected reply gets the generic error message instead
    /// of the server error.
    /// </summary>
    public class IAPSubmitParser
    {
        public static IAPSubmitResult ParseResult(string content)
        {
            var result = new IAPSubmitResult();
            CommonParser.ParseHttpResult(content, result, 500);
            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if (!result.HasError)
                {
                    if (content == "1")
                    {// OK
                        result.IsOk = true;
                    }
                    else
                    {
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineErrorGeneric");
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// "5" means success with no results. Otherwise, each '|'-separated record becomes one
    /// ListLevelsSingleResult, in reply order.
    /// </summary>
    public class ListLevelsParser
    {
        public static ListLevelsResult ParseResult(string content)
        {
            ListLevelsResult result = new ListLevelsResult();
            CommonParser.ParseHttpResult(content, result, 1000000);
            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if (!result.HasError)
                {
                    if (content == "5")
                    {// NO RESULT
                        result.IsOk = true;
                    }
                    else
                    {
                        string[] splits = content.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < splits.Length; i++)
                        {
                            // RemoveEmptyEntries drops empty records but keeps whitespace-only
                            // ones; this check skips those.
                            if (!String.IsNullOrEmpty(splits[i]) && splits[i].Trim().Length > 0)
                            {
                                result.Results.Add(ParseLine(splits[i]));
                            }
                        }
                        result.IsOk = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one record of '#'-separated fields in a fixed order. A record with fewer than 19
        /// fields gives a result with every property at its default, and the caller still adds it.
        /// Fields after the 19th are ignored.
        /// </summary>
        private static ListLevelsSingleResult ParseLine(string line)
        {
            ListLevelsSingleResult result = new ListLevelsSingleResult();
            if (!String.IsNullOrEmpty(line))
            {
                string[] splits = line.Split(new string[] { "#" }, StringSplitOptions.None);
                if (splits.Length >= 19)
                {//19
                    int ind = 0;
                    int tval = 0;
                    double dval = 0;
                    result.QuestId = splits[ind++];
                    result.QuestStatus = splits[ind++];
                    result.QuestTitle = splits[ind++];
                    result.QuestSupportedCultures = splits[ind++];
                    result.QuestAuthor = splits[ind++];
                    result.QuestDifficulty = splits[ind++];
                    // Each numeric field uses TryParse, so a bad value leaves that property at its
                    // default and the record is still read. ind advances either way, which keeps
                    // the later fields aligned.
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.QuestSuggestedTeamSize = tval;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.QuestLevelsCount = tval;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        // Flags arrive as integers, and any nonzero value means true: "2" is true
                        // and "0" is false.
                        result.IsPaidAppOnly = tval != 0;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.IsZenvodorQuest = tval != 0;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.QuestVersion = tval;
                    }
                    result.QuestVersionDate = splits[ind++];
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.DownloadsCount = tval;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.RatingsCount = tval;
                    }
                    // Parsed with the en-GB culture so the decimal separator is always '.',
                    // whatever the device culture; "3.75" gives 3.75.
                    if (double.TryParse(splits[ind++], NumberStyles.AllowDecimalPoint | NumberStyles.Float, new CultureInfo("en-GB"), out dval))
                    {
                        result.RatingsAvgValue = dval;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.RatingIndicator = tval;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.IsZenvodorVerified = tval != 0;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.IsLevelsAutoGen = tval != 0;
                    }
                    if (int.TryParse(splits[ind++], out tval))
                    {
                        result.IsZenvodorFeatured = tval != 0;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The first '|' record holds the account. Later records that start with "IMSG" hold an info
    /// message.
    /// </summary>
    public class LoginParser
    {
        public static LoginResult ParseResult(string content)
        {
            // ID#Password#Name
            LoginResult result = new LoginResult();
            CommonParser.ParseHttpResult(content, result, 4000);
            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if (!result.HasError)
                {
                    // These checks compare the whole reply, so the codes only count when sent
                    // alone.
                    if (content == "7")
                    {// login disabled
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineMaintenanceError");
                    }
                    else if (content == "8")
                    {// version error
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineVersionError");
                    }
                    else if (content == "6")
                    {// generic error
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineErrorGeneric") + Environment.NewLine + XRes.GetString("onlineErrorRetry");
                    }
                    else
                    {
                        string[] splits = content.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        // A reply made only of '|' characters splits into nothing, and the result
                        // ends with neither IsOk nor HasError set.
                        if (splits.Length > 0)
                        {
                            for (int i = 0; i < splits.Length; i++)
                            {
                                // Only ParseLoginInfo sets HasError here, so a bad first record
                                // stops the loop before any message is read.
                                if (result.HasError)
                                {
                                    break;
                                }

                                // The account record is found by position, not by prefix; later
                                // records without the IMSG prefix are ignored.
                                if (i == 0)
                                {
                                    ParseLoginInfo(splits[i], result);
                                }
                                else if (splits[i].StartsWith("IMSG"))
                                {
                                    // If several IMSG records arrive, each one overwrites
                                    // InfoMessage, so the last one wins.
                                    ParseInfoMessage(splits[i], result);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Needs at least three '#' fields. For example, "17#abc#Player1" gives PlayerId "17",
        /// PassCode "abc" and PlayerName "Player1"; extra fields are ignored.
        /// </summary>
        private static void ParseLoginInfo(string content, LoginResult result)
        {
            string[] splits = content.Split(new string[] { "#" }, StringSplitOptions.None);
            if (splits.Length >= 3)
            {
                result.PlayerId = splits[0];
                result.PassCode = splits[1];
                result.PlayerName = splits[2];
                result.IsOk = true;
            }
            else
            {
                result.HasError = true;
                result.ErrorMessage = XRes.GetString("onlineDataError") + Environment.NewLine + XRes.GetString("onlineErrorRetry");
            }
        }

        /// <summary>
        /// For example, "IMSG#3#Hello" gives number 3 and text "Hello". Text after a further '#' is
        /// dropped. A non-numeric number becomes 0, and a record with fewer than three fields is
        /// skipped without an error.
        /// </summary>
        private static void ParseInfoMessage(string content, LoginResult result)
        {
            string[] splits = content.Split(new string[] { "#" }, StringSplitOptions.None);
            if (splits.Length >= 3)
            {//IMSG, idx, msg
                var message = new InfoMessage();
                message.MessageNum = PCHelper.ConvertServerToInt(splits[1]);
                message.MessageText = splits[2];
                result.InfoMessage = message;
            }
        }
    }

    /// <summary>
    /// Works like the delete parser: "1" is success, anything else is a server error, and replies
    /// are capped at 500 characters.
    /// </summary>
    public class RateLevelParser
    {
        public static RateLevelResult ParseResult(string content)
        {
            var result = new RateLevelResult();
            CommonParser.ParseHttpResult(content, result, 500);
            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if (!result.HasError)
                {
                    if (content == "1")
                    {// OK
                        result.IsOk = true;
                    }
                    else
                    {
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineServerError");
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Reverses the usual rule: only "8" and "9" are failures, and every other reply that passed
    /// the common checks counts as success.
    /// </summary>
    public class UpdatePlayerParser
    {
        public static UpdatePlayerResult ParseResult(string content)
        {
            var result = new UpdatePlayerResult();
            CommonParser.ParseHttpResult(content, result, 500);
            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if (!result.HasError)
                {
                    if (content == "8")
                    {// Device ID error
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlineErrorAlreadyExist");
                    }
                    else if (content == "9")
                    {// Player ID not found
                        result.HasError = true;
                        result.ErrorMessage = XRes.GetString("onlinePlayerNotFoundError");
                    }
                    else
                    {
                        result.IsOk = true;
                    }
                }
            }
            return result;
        }
    }

}
