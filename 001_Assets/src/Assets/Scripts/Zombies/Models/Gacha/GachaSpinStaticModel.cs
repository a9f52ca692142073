/*
 * Extends the base gacha spin with a character count, guaranteed resource and character rarity
 * entries with amounts, a texture and store visibility.
 */
namespace Zaltanix.Zombies.Model.Gachas
{
	public class GachaSpinStaticModel : zaltanix.corebase.GachaSpinStaticModel
	{
		public int characters_amount;
		
		public string[] guaranteed_resource;
		public int[] guaranteed_resource_amount;
		public string[] guaranteed_characters_rarity;
		public int[] guaranteed_characters_amount;

		public string texture;
		public bool show_in_store;
	}
}
