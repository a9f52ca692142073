/*
 * Keeps a directed relationship table between combat factions, looked up by source and target
 * faction. The constructor sets each faction as Friend to itself and Neutral to every other
 * faction. SetRelationship changes one direction only. GetRelationship falls back to Neutral for
 * null or unknown factions, and the Is* helpers compare its result.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Combat;

namespace Zaltanix.Zombies.Systems
{
	public class FactionsSystem
	{
		public enum ERelationship
		{
			Friend,
			Neutral,
			Enemy
		}

		private class RelationshipNode
		{
			public Faction from;
			public Faction to;
			public ERelationship relationship;
		}



		/// <summary>
		/// The outer key is the source faction and the inner key is the target faction.
		/// </summary>
		private Dictionary<Faction, Dictionary<Faction, ERelationship>> _relationships;



		/// <summary>
		/// Passing the same faction twice makes Dictionary.Add throw an ArgumentException.
		/// </summary>
		public FactionsSystem( IList<Faction> factions )
		{
			_relationships = new Dictionary<Faction, Dictionary<Faction, ERelationship>>();

			for( int i = 0; i < factions.Count; i++ )
			{
				var relationships = new Dictionary<Faction, ERelationship>();
				for( int j = 0; j < factions.Count; j++ )
				{
					ERelationship relationship;
					if( i == j )
					{
						relationship = ERelationship.Friend;
					}
					else
					{
						relationship = ERelationship.Neutral;
					}

					relationships.Add( factions[j], relationship );
				}

				_relationships.Add( factions[i], relationships );
			}
		}



		/// <summary>
		/// Sets only from-to, leaving to-from unchanged. An unknown from throws
		/// KeyNotFoundException, while an unknown to is added as a new entry.
		/// </summary>
		public void SetRelationship( Faction from, Faction to, ERelationship relationship )
		{
			_relationships[from][to] = relationship;
		}



		public ERelationship GetRelationship( Faction from, Faction to )
		{
			if( from == null || to == null )
				return ERelationship.Neutral;

			Dictionary<Faction, ERelationship> relationships;
			if( !_relationships.TryGetValue( from, out relationships ) )
				return ERelationship.Neutral;

			ERelationship relationship;
			if( !relationships.TryGetValue( to, out relationship ) )
				return ERelationship.Neutral;

			return relationship;
		}



		public bool IsFriend( Faction from, Faction to )
		{
			return GetRelationship( from, to ) == ERelationship.Friend;
		}



		public bool IsNeutral( Faction from, Faction to )
		{
			return GetRelationship( from, to ) == ERelationship.Neutral;
		}



		public bool IsEnemy( Faction from, Faction to )
		{
			return GetRelationship( from, to ) == ERelationship.Enemy;
		}



		/// <summary>
		/// These overloads read each object's Faction, so neither argument may be null, though a
		/// null Faction gives Neutral.
		/// </summary>
		public bool IsFriend( IFactionRelated from, IFactionRelated to )
		{
			return IsFriend( from.Faction, to.Faction );
		}



		public bool IsNeutral( IFactionRelated from, IFactionRelated to )
		{
			return IsNeutral( from.Faction, to.Faction );
		}



		public bool IsEnemy( IFactionRelated from, IFactionRelated to )
		{
			return IsEnemy( from.Faction, to.Faction );
		}
	}
}
