/*
 * iOS counterpart of the Android container. It maps the same five achievement names to iOS native
 * ids and returns string.Empty for anything else.
 */
using Zaltanix.Frameworks.Achievements.Model;

namespace Zaltanix.Zombies.Achievements
{
    public class iOSArchievementsContainer : IAchievementsContainer
    {
        public string GetAchivementNativeId(string name)
        {
            switch (name)
            {
                case "AC_LEVEL_2": 		return "YOUR_IOS_ACHIEVEMENT_ID_LEVEL_2";
				case "AC_LEVEL_5": 		return "YOUR_IOS_ACHIEVEMENT_ID_LEVEL_5";
				case "AC_LEVEL_8": 		return "YOUR_IOS_ACHIEVEMENT_ID_LEVEL_8";
				case "AC_LEVEL_10": 	return "YOUR_IOS_ACHIEVEMENT_ID_LEVEL_10";
				case "AC_LEVEL_14": 	return "YOUR_IOS_ACHIEVEMENT_ID_LEVEL_14";
            }

            // Unknown names yield an empty id, as the Android container does.
            return string.Empty;
        }
    }
}
