/*
 * Maps a rarity to a sprite through a list filled in the Inspector. Get scans the list in order
 * and returns the first match, or null when the rarity is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours
{
	public class SpriteByRarity : MonoBehaviour
	{
		#region STRUCTS
		[Serializable]
		private struct Node
		{
			public ERarity Rarity;
			public Sprite Sprite;
		}
		#endregion
		
		#region FIELDS

		[SerializeField] private List<Node> _sprites;

		#endregion
		
		#region PUBLIC METHODS
		
		public Sprite Get(ERarity rarity)
		{
			foreach (var node in _sprites)
			{
				if (node.Rarity == rarity)
				{
					return node.Sprite;
				}
			}

			return null;
		}

		#endregion
	}
}
