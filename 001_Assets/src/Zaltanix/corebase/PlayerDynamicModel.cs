namespace zaltanix.corebase
{
    public class PlayerDynamicModel
    {
        public string id;
        public string[] ownedCharactersId = new string[0];
    }
}
