namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallClanSuggestions : CallClanBase
    {
        protected override string Command => "/Clan/Suggestions";
    }
}
