/*
 * Pairs raw opponent data with an IModel view: getters read straight from EnemyDynamicModel,
 * setting Id writes into that data, and the nested Factory lets Zenject build one from the data.
 */
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace Zaltanix.Zombies.Model.Enemies
{
	public class EnemyDynamicModel
	{
		public string id_user;
		public int elo;
		public int level;
		public string nick;
	}

	public class Enemy : IModel
	{
		public class Factory : Factory<EnemyDynamicModel, Enemy>
		{
		}

		public Enemy(EnemyDynamicModel data)
		{
			Data = data;
		}

		public EnemyDynamicModel Data { get; private set; }

		public string Id
		{
			get => Data.id_user;
			set => Data.id_user = value;
		}

		public int Elo => Data.elo;
		public int Level => Data.level;
		public string Nick => Data.nick;
	}
}
