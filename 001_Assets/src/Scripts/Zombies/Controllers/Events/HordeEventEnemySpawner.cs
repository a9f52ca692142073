/*
 * Builds, places and later removes the horde event's enemies for each wave. The controller first
 * sets the regular and boss templates, which are looked up in the static game model. SpawnEnemies
 * then creates a character for each wave entry, registers it in the character warehouse, shows its
 * view in a row at the left or right spawn point and starts its movement. Despawn frees a view
 * through a DOTween sequence, and dead enemies sink before their view is freed.
 */
using System.Collections.Generic;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Systems;
using static Zaltanix.Zombies.Utils.Behaviours.Health;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Zenject;


namespace Zaltanix.Zombies.Controllers.Events
{
    public class HordeEventEnemySpawner : MonoBehaviour, IInitializable, System.IDisposable
    {
        /// <summary>
        /// Anchors from which each side's enemies are lined up, 1.25 units apart.
        /// </summary>
        [SerializeField] private Transform _leftSpawnPoint;
        [SerializeField] private Transform _rightSpawnPoint;

        /// <summary>
        /// Serialized defaults used by Initialize; SetRegularZombieType and SetBossType overwrite
        /// them with the event's own ids.
        /// </summary>
        [SerializeField]
        private string _regularEnemyId;
        [SerializeField]
        private string _bossEnemyId;

        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private CharactersController _charactersController;
        [Inject] private IWarehouse<Inventory> _inventoriesWarehouse;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
        [Inject(Id = "rival")] private Faction _enemyFaction;
        [Inject] private MovementSystem _movementSystem;
        
        private CharacterStaticModel _regularEnemyTemplate;
        private string _regularEnemyViewType;
        private CharacterStaticModel _bossEnemyTemplate;
        private string _bossViewType;
        /// <summary>
        /// Both feed the ids built in CreateEnemy and are reset at the start of every SpawnEnemies
        /// call.
        /// </summary>
        private HordeEventWaveModel _wave;
        private int _counter;

        public void Initialize()
        {
            // Each serialized id also serves as its view type until an event sets its own.
            SetRegularZombieType(_regularEnemyId, _regularEnemyId);
            SetBossType(_bossEnemyId, _bossEnemyId);
        }
        
        public void Dispose()
        {
        }

        public void SetRegularZombieType(string templateId, string viewType)
        {
            _regularEnemyViewType = viewType;

            _regularEnemyId = templateId;
            // `as` yields null if the static model is not a CharacterStaticModel.
            _regularEnemyTemplate = _gameStaticModel.GetCharacter(_regularEnemyId) as CharacterStaticModel;	
        }
        
        public void SetBossType(string templateId, string viewType)
        {
            _bossViewType = viewType;
            
            _bossEnemyId = templateId;
            _bossEnemyTemplate = _gameStaticModel.GetCharacter(_bossEnemyId) as CharacterStaticModel;
        }
        
        public List<CharacterView> SpawnEnemies(HordeEventWaveModel wave)
        {
            _wave = wave;
            _counter = 0;

            // Only a capacity hint for the result list.
            int totalEnemies = wave.Template.left_enemies_levels.Length + wave.Template.right_enemies_levels.Length;
            var enemies = new List<CharacterView>(totalEnemies);

            int spawnOffsetLeft = 0;
            foreach (int enemyLevel in wave.LeftEnemiesLevels)
            {
                // Entries below 1 spawn nothing and take no position offset.
                if (enemyLevel < 1)
                {
                    continue;
                }
                
                // Each further enemy on this side sits 1.25 units more to the left: the third one
                // placed is 2.5 units from the spawn point.
                var positionOffset = Vector3.left * 1.25f * spawnOffsetLeft;
                // Wave levels count from 1 and character levels from 0 here: wave level 3 becomes
                // level 2.
                Character character = CreateEnemy(enemyLevel - 1);
                CharacterView enemy = Spawn(_regularEnemyViewType, character, _leftSpawnPoint.position + positionOffset,
                    _leftSpawnPoint.rotation);
                
                _movementSystem.MoveTo(enemy, 10, 3);
                
                enemies.Add(enemy);
                spawnOffsetLeft++;
                // _counter runs across both sides, so the regular enemy ids built in one wave do
                // not repeat.
                _counter++;
            }
            
            int offsetRight = 0;
            foreach (int enemyLevel in wave.RightEnemiesLevels)
            {
                if (enemyLevel < 1)
                {
                    continue;
                }
                
                var positionOffset = Vector3.right * 1.25f * offsetRight;
                Character character = CreateEnemy(enemyLevel - 1);
                CharacterView enemy = Spawn(_regularEnemyViewType, character, _rightSpawnPoint.position + positionOffset,
                    _rightSpawnPoint.rotation);
                
                enemies.Add(enemy);
                
                _movementSystem.MoveTo(enemy, 3, 3);
                
                offsetRight++;
                _counter++;
            }

            if (wave.HasBoss)
            {
                // The boss takes the next slot after the right-side enemies: with three placed on
                // the right, it sits 3.75 units from that spawn point.
                var positionOffset = Vector3.right * 1.25f * offsetRight;
                Character boss = CreateBoss(wave.BossLevel - 1);
                CharacterView bossEnemy = Spawn(_bossViewType, boss, _rightSpawnPoint.position + positionOffset,
                    _rightSpawnPoint.rotation);
                enemies.Add(bossEnemy);
                
                _movementSystem.MoveTo(bossEnemy, 3, 3);
            }
            
            return enemies;
        }

        /// <summary>
        /// Waits 2 seconds, lets a dead enemy sink 1 unit over 3 seconds, then frees the view. A
        /// dead enemy therefore disappears after 5 seconds, and a living one, as at level end,
        /// after 2.
        /// </summary>
        public void Despawn(CharacterView enemyView)
        {
            var seq = DG.Tweening.DOTween.Sequence();
            seq.AppendInterval(2f);

            if (enemyView.Model.IsDead)
            {
                seq.Append(enemyView.transform.DOMove(enemyView.transform.position - Vector3.up * 1f, 3f));
            }

            seq.AppendCallback(() => { _charactersController.FreeView(enemyView); });

            seq.Play();
        }

        private Character CreateEnemy(int level)
        {
            // The character has no inventories and is given the rival faction.
            var characterDynamicModel = new CharacterDynamicModel
            {
                id = _wave.Id + "_" + _counter,
                level = level,
                templateId = _regularEnemyId,
                inventories = new string[0]
            };
            var character = new Character(_regularEnemyTemplate, characterDynamicModel, _gameStaticModel.GetLeveling(), new Dictionary<string, Inventory>())
            {
                Faction = _enemyFaction
            };
            
            // Registered so lookups by id find it; HordeEventController unregisters it in
            // HideEnemy.
            _charactersWarehouse.RegisterAndResolve(character.Id, character);

            return character;
        }

        private Character CreateBoss(int level)
        {
            // The boss id is built from the template id and the level passed in, not from the
            // wave.
            var characterDynamicModel = new CharacterDynamicModel
            {
                id = _bossEnemyId + "_" + level,
                level = level,
                templateId = _bossEnemyId,
                inventories = new string[0]
            };
            var character = new Character(_bossEnemyTemplate, characterDynamicModel, _gameStaticModel.GetLeveling(), new Dictionary<string, Inventory>())
            {
                Faction = _enemyFaction
            };
            
            _charactersWarehouse.RegisterAndResolve(character.Id, character);

            return character;
        }

        /// <summary>
        /// Returns null when the controller's view is not a CharacterView; otherwise sets the world
        /// position and rotation directly.
        /// </summary>
        private CharacterView Spawn(string viewType, Character character, Vector3 position, Quaternion rotation)
        {
            var characterView = _charactersController.Show(viewType, character) as CharacterView;
            
            if (characterView == null)
            {
                return null;
            }

            characterView.GameObject.transform.position = position;
            characterView.GameObject.transform.rotation = rotation;

            return characterView;
        }
    }
}
