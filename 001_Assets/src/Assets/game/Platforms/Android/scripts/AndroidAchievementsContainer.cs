/*
 * Maps achievement names to Android native ids: only "ACHIEVEMENT_01" has one, and any other name,
 * null included, gets an empty string.
 */
#region

using Zaltanix.Frameworks.Achievements.Model;

#endregion

namespace zaltanix.game.Achievements
{
    public class AndroidAchievementsContainer : IAchievementsContainer
    {
        public string GetAchivementNativeId(string name)
        {
            switch (name)
            {
                case "ACHIEVEMENT_01":
                    return "<GPGS static variable reference here>";
                default:
                    return string.Empty;
            }
        }
    }
}
