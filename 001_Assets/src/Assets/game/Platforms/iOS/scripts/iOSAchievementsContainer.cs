/*
 * Maps achievement names to iOS native ids: only "ACHIEVEMENT_01" has one, and any other name,
 * null included, gets an empty string.
 */
#region

using Zaltanix.Frameworks.Achievements.Model;

#endregion

namespace zaltanix.game.Achievements
{
    public class iOSAchievementsContainer : IAchievementsContainer
    {
        public string GetAchivementNativeId(string name)
        {
            switch (name)
            {
                case "ACHIEVEMENT_01":
                    return "<AppStore Achievement Code here>";
                default:
                    return string.Empty;
            }
        }
    }
}
