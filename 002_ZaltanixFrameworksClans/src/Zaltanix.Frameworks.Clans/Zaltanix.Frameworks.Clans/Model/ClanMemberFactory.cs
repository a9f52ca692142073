/*
 * A Zenject factory for IClanMember objects, adding no members to its base Factory.
 */
using Zenject;

namespace Zaltanix.Frameworks.Clans.Model
{
    public class ClanMemberFactory : Factory<IClanMember>
    {
    }
}
