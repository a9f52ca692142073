using UnityEngine;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Behaviours;

using Zenject;

public class TestDummy : MonoBehaviour, ITargeteable
{
	[Header("Parameters")]
	public ETargeteableType type;
	public EFaction faction;
	/// <summary>
	/// Both factions are injected by id, so the container has to bind a Faction under "player" and
	/// one under "rival".
	/// </summary>
	[Inject(Id = "player")]
    private Faction _playerFaction;
	[Inject(Id = "rival")]
    private Faction _rivalFaction;

	public enum EFaction
	{
		Player,
		Rival
	}
	
	#region ITargeteable properties

	public Vector3 Position { get; private set; }
	public Health Health { get; private set; }

	public StatusEffectLogic StatusEffect { get; private set; }
	public AIEntityController AiController { get; private set; }
	public Faction Faction { get; private set; } 
	
	public bool IsVisible { get; private set; }
	public int RoomGridX { get; private set; }
	public int RoomGridY { get; private set; }
    public ETargeteableType TargeteableType
    {
        get => type;
        private set => type = value;
    }


    #endregion
	
	void Start () 
	{
		IsVisible = true;

		this.RoomGridX = 0;
		this.RoomGridY = 0;

		this.Health = this.GetComponent<Health>();
		this.StatusEffect = this.GetComponent<StatusEffectLogic>();
		this.AiController = this.GetComponent<AIEntityController>();


		// Faction stays null for any enum value outside these two cases.
		switch (this.faction)
		{
			case EFaction.Player:
				this.Faction = this._playerFaction;
				break;
			case EFaction.Rival:
				this.Faction = this._rivalFaction;
				break;
		}

        // This requires a StatusEffectLogic component on the same GameObject; both callbacks
        // passed here do nothing.
        StatusEffect.Initialize(
            OnStatusEffectStart,
            OnStatusEffectEnd
        );
    }

    private void OnStatusEffectStart(StatusEffectLogic.EState state)
    {
    }

    private void OnStatusEffectEnd(StatusEffectLogic.EState state)
    {
    }

    private void Update()
	{
		// Position keeps its default value until the first Update runs.
		this.Position = this.transform.position;
	}
}
