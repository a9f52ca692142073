namespace zaltanix.core.game.gacha
{
    public enum EType
    {
        None,
        Item,
        Resource,
        Character,
        ItemFragment
    }
}
