/*
 * Wraps a weapon template and classifies it: the constructor matches the template's weapon_id
 * against known string ids to set Type, and keeps the template for later reads.
 */
using System.Collections.Generic;
using zaltanix.core.model.character;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Utils;

public class WeaponStaticModel
{
	public string weapon_type;
	public string weapon_id;
}

namespace Zaltanix.Zombies.Model.Characters
{
	public class Weapon : IModel
	{
		public enum EType
		{
			None = 0,
			Bat = 1,
			HockeyStick = 2,
			Handgun = 3,
			Shotgun = 4,
			Beretta = 5,
			Uzi = 6,
			Revolver = 7,
			DesertEagle = 8,
			Shield = 9,
			SniperRifle = 10,
			Pipeline = 11,
			Syringe = 12,
			PoliceBaton = 13,
			Pitchfork = 14
		}

		private static Dictionary<string, int> _weaponIds;


		public Weapon(WeaponStaticModel template)
		{
			// The template is kept by reference, not copied.
			Template = template;

			// Both shotgun ids map to Shotgun; any id without a case leaves Type at its default,
			// None.
			switch (template.weapon_id)
			{
				case "bat":
					Type = EType.Bat;
					break;
				case "shotgun":
				case "shotgun02":
					Type = EType.Shotgun;
					break;
				case "uzi":
					Type = EType.Uzi;
					break;
				case "hockey_stick":
					Type = EType.HockeyStick;
					break;
				case "handgun":
					Type = EType.Handgun;
					break;
				case "revolver":
					Type = EType.Revolver;
					break;
				case "beretta":
					Type = EType.Beretta;
					break;
				case "desert_eagle":
					Type = EType.DesertEagle;
					break;
				case "shield":
					Type = EType.Shield;
					break;
				case "sniper_rifle":
					Type = EType.SniperRifle;
					break;
				case "syringe":
					Type = EType.Syringe;
					break;
				case "baton":
					Type = EType.PoliceBaton;
					break;
				case "pitchfork":
					Type = EType.Pitchfork;
					break;
			}
		}

		/// <summary>
		/// The constructor does not set Id, so it stays null until it is assigned.
		/// </summary>
		public string Id { get; set; }

		public WeaponStaticModel Template { get; set; }

		public EType Type { get; private set; }
	}
}
