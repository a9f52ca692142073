/*
 * Makes an editor-created asset hand its serialized enemy settings to Zenject for injection
 * elsewhere.
 */
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "SingleEnemySettings", menuName = "Installers/SingleEnemySettings")]
public class SingleEnemySettings : ScriptableObjectInstaller<SingleEnemySettings>
{
	[SerializeField] private SingleEnemyProvider.Settings _singleEnemy;

	public override void InstallBindings()
	{
		// Registers that same object, so consumers read the asset's edited values.
		Container.BindInstance(_singleEnemy);
	}
}
