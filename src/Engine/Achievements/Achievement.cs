/*
 * Holds one achievement keyed by Code, its only serialized property; Init fills Title and
 * Description from the code, so the code-taking constructor calls it and deserialized objects need
 * it called again.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Engine.Achievements
{
    public class Achievement
    {
        public Achievement()
        {
        }

        public Achievement(string code)
        {
            this.Code = code;
            this.Init();
        }

        public String Code
        {
            get;
            set;
        }

        [JsonIgnore]
        [XmlIgnore]
        public String Title
        {
            get;
            set;
        }

        [XmlIgnore]
        [JsonIgnore]
        public String Description
        {
            get;
            set;
        }

        public void Init()
        {
            this.Title = AchievementHelper.GetAchievementTitle(this.Code);
            this.Description = AchievementHelper.GetAchievementDescription(this.Code);
        }

        public override bool Equals(System.Object obj)
        {
            // Equality compares Code only, so list lookups such as Contains find an achievement by
            // its code.
            return obj != null && obj is Achievement && ((Achievement)obj).Code == this.Code;
        }
    }
}
