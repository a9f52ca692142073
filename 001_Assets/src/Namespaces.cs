namespace Zaltanix.Frameworks.Extensions
{
}

namespace Zaltanix.Frameworks.MVC.Utils
{
}

namespace Zaltanix.Core.Analytics.Adjust
{
}

namespace Zaltanix.Core.Analytics.Singular
{
}

namespace Zaltanix.Core.Game.Analytics
{
}

namespace Zaltanix.Frameworks.Components.LocalEvents
{
}

namespace Zaltanix.Zombies.Controllers.Sounds
{
}

namespace Zaltanix.Zombies.Model.Weapons
{
}

namespace Zaltanix.Zombies.Model.Combat
{
}

namespace Zaltanix.Zombies.Views.Combat
{
}

namespace Zaltanix.Zombies.Views.Weapons
{
}

namespace DG.Tweening.Plugins.Options
{
}

namespace Doozy.Runtime.UIManager.Containers
{
}

namespace Doozy.Runtime.UIManager.Input
{
}

namespace strange.extensions.signal.impl
{
}

namespace strange.extensions.command.impl
{
}

namespace SmartProps
{
}

namespace Sirenix.OdinInspector
{
}

namespace Zaltanix.Zombies.Utils.Behaviours.Pool
{
}

namespace Assets.Zaltanix.Zombies.Utils.Behaviours
{
}

namespace Game.DrareLor.Inventory
{
}

namespace Game.DrareLor.Level
{
}

namespace Game.DrareLor.Level.Calls
{
}

namespace Game.DrareLor.Main
{
}

namespace Game.DrareLor.Rooms
{
}

namespace Game.DrareLor.Rooms.Calls
{
}

namespace Game.Model.Battles
{
}

namespace Game.Model.Characters
{
}

namespace Game.Model.General
{
}

namespace Game.Model.LiveOps
{
}

namespace Game.Model.LiveOps.HordeEvents
{
}

namespace IO.Swagger.Model
{
}

namespace LevelFlow
{
}

namespace SocialPlatforms.Impl
{
}

namespace Utils.Datas
{
}

namespace Zaltanix.Assets.AthenaLegacy.Core.Gameplay.Controller.Task
{
}

namespace Zaltanix.Assets.Zaltanix.Zombies.Calls.Characters
{
}

namespace Zaltanix.Assets.Zaltanix.Zombies.Resources
{
}

namespace Zaltanix.Assets.Zaltanix.Zombies.Utils.Bakeds
{
}

namespace Zaltanix.Assets.Zaltanix.Zombies.Utils.Enums
{
}

namespace Zaltanix.Assets.Zaltanix.Zombies.Utils.Localization
{
}

namespace Zaltanix.Av.Controllers.FxObject
{
}

namespace Zaltanix.Code.LiveOps.ABTest.Command
{
}

namespace Zaltanix.Core.Account
{
}

namespace Zaltanix.Core.Base.Model
{
}

namespace Zaltanix.Core.Battle
{
}

namespace Zaltanix.Core.Cache.Static
{
}

namespace Zaltanix.Core.Common
{
}

namespace Zaltanix.Core.Events
{
}

namespace Zaltanix.Core.Foundation.Coroutine.Impl
{
}

namespace Zaltanix.Core.Game.Arenas
{
}

namespace Zaltanix.Core.Game.Authentication
{
}

namespace Zaltanix.Core.Game.Base.Actions
{
}

namespace Zaltanix.Core.Game.Base.Base
{
}

namespace Zaltanix.Core.Game.Base.Base.Inbox
{
}

namespace Zaltanix.Core.Game.Base.Entities
{
}

namespace Zaltanix.Core.Game.Base.Events
{
}

namespace Zaltanix.Core.Game.Base.Extensions
{
}

namespace Zaltanix.Core.Game.Base.Model
{
}

namespace Zaltanix.Core.Game.Base.Model.Characters
{
}

namespace Zaltanix.Core.Game.Base.Model.Events
{
}

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
}

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
}

namespace Zaltanix.Core.Game.Base.Model.Items
{
}

namespace Zaltanix.Core.Game.Base.Model.Map
{
}

namespace Zaltanix.Core.Game.Base.Model.Offers.PremiumPlus
{
}

namespace Zaltanix.Core.Game.Base.Model.Progress
{
}

namespace Zaltanix.Core.Game.Base.Model.Quests
{
}

namespace Zaltanix.Core.Game.Base.Model.Rooms
{
}

namespace Zaltanix.Core.Game.Base.Model.Sales
{
}

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
}

namespace Zaltanix.Core.Game.Base.Model.Statistics
{
}

namespace Zaltanix.Core.Game.Base.Model.Warehouses
{
}

namespace Zaltanix.Core.Game.Base.Systems
{
}

namespace Zaltanix.Core.Game.Base.Warehouses
{
}

namespace Zaltanix.Core.Game.Base.Warehouses.Managers
{
}

namespace Zaltanix.Core.Game.Coroutine
{
}

namespace Zaltanix.Core.Game.Data.Progress
{
}

namespace Zaltanix.Core.Game.Detectables
{
}

namespace Zaltanix.Core.Game.DrareLor.Store.Flow
{
}

namespace Zaltanix.Core.Game.Factions
{
}

namespace Zaltanix.Core.Game.Factories.Buildings
{
}

namespace Zaltanix.Core.Game.FileSystem
{
}

namespace Zaltanix.Core.Game.Flow
{
}

namespace Zaltanix.Core.Game.Flow.Events
{
}

namespace Zaltanix.Core.Game.Funnel
{
}

namespace Zaltanix.Core.Game.Interfaces
{
}

namespace Zaltanix.Core.Game.Model.Items
{
}

namespace Zaltanix.Core.Game.Model.Rewards
{
}

namespace Zaltanix.Core.Game.Model.User.Battle
{
}

namespace Zaltanix.Core.Game.Quests
{
}

namespace Zaltanix.Core.Game.Ranking
{
}

namespace Zaltanix.Core.Game.Rooms
{
}

namespace Zaltanix.Core.Game.Scenes
{
}

namespace Zaltanix.Core.Game.Server.Calls.InApp.Sales
{
}

namespace Zaltanix.Core.Game.Server.Calls.IncrementalSales
{
}

namespace Zaltanix.Core.Game.Services
{
}

namespace Zaltanix.Core.Game.Store
{
}

namespace Zaltanix.Core.Game.Store.Config.Models
{
}

namespace Zaltanix.Core.Game.Store.Flow
{
}

namespace Zaltanix.Core.Game.Transaction
{
}

namespace Zaltanix.Core.Game.Tutorial
{
}

namespace Zaltanix.Core.Game.UI.Bars
{
}

namespace Zaltanix.Core.Game.UI.Base
{
}

namespace Zaltanix.Core.Game.UI.Menu
{
}

namespace Zaltanix.Core.Game.Warehouse
{
}

namespace Zaltanix.Core.Server.Flow
{
}

namespace Zaltanix.Core.Server.Services
{
}

namespace Zaltanix.Core.Utility.Serialized
{
}

namespace Zaltanix.Core.Utils.Extensions
{
}

namespace Zaltanix.Frameworks.Achievements.Installer
{
}

namespace Zaltanix.Frameworks.Achievements.Model
{
}

namespace Zaltanix.Frameworks.Achievements.Systems
{
}

namespace Zaltanix.Frameworks.Audio
{
}

namespace Zaltanix.Frameworks.Clans.Systems
{
}

namespace Zaltanix.Frameworks.CleanTween
{
}

namespace Zaltanix.Frameworks.CombatLog
{
}

namespace Zaltanix.Frameworks.CombatLog.Calls
{
}

namespace Zaltanix.Frameworks.CombatLog.Model
{
}

namespace Zaltanix.Frameworks.CombatLog.Systems
{
}

namespace Zaltanix.Frameworks.CombatLog.Warehouses
{
}

namespace Zaltanix.Frameworks.Data
{
}

namespace Zaltanix.Frameworks.Quests.Warehouses
{
}

namespace Zaltanix.Frameworks.Statistics
{
}

namespace Zaltanix.Frameworks.Utils
{
}

namespace Zaltanix.Frameworks.Utils.Extensions
{
}

namespace Zaltanix.Game.Coroutine
{
}

namespace Zaltanix.Game.Model.Map
{
}

namespace Zaltanix.Game.Static.DynaTables.Dao
{
}

namespace Zaltanix.Game.Views.QuestsGroup
{
}

namespace Zaltanix.Rts.Extensions
{
}

namespace Zaltanix.Scenes
{
}

namespace Zaltanix.Util
{
}

namespace Zaltanix.Zombies.API.Response
{
}

namespace Zaltanix.Zombies.Actions.Encounter
{
}

namespace Zaltanix.Zombies.Actions.Guide
{
}

namespace Zaltanix.Zombies.Actions.Movement
{
}

namespace Zaltanix.Zombies.Actions.Skills
{
}

namespace Zaltanix.Zombies.Actions.TutorialSpecific
{
}

namespace Zaltanix.Zombies.Army
{
}

namespace Zaltanix.Zombies.Assets
{
}

namespace Zaltanix.Zombies.Assets.Scripts.Zombies.Warehouses
{
}

namespace Zaltanix.Zombies.Combat.Definitions
{
}

namespace Zaltanix.Zombies.Commands.BaseCamps
{
}

namespace Zaltanix.Zombies.Commands.Rooms
{
}

namespace Zaltanix.Zombies.Communication
{
}

namespace Zaltanix.Zombies.Components.Buttons
{
}

namespace Zaltanix.Zombies.Components.Buttons.Controllable.Improvements
{
}

namespace Zaltanix.Zombies.Components.Tiles
{
}

namespace Zaltanix.Zombies.Configuration
{
}

namespace Zaltanix.Zombies.Console
{
}

namespace Zaltanix.Zombies.Constants
{
}

namespace Zaltanix.Zombies.Context.GameInApp
{
}

namespace Zaltanix.Zombies.Controller.General
{
}

namespace Zaltanix.Zombies.Controller.General.DLC
{
}

namespace Zaltanix.Zombies.Controller.General.Message
{
}

namespace Zaltanix.Zombies.Controller.General.Ranking
{
}

namespace Zaltanix.Zombies.Controller.General.Resources
{
}

namespace Zaltanix.Zombies.Controller.Rooms.Slots.Fighters
{
}

namespace Zaltanix.Zombies.Controller.Rooms.Slots.Workers
{
}

namespace Zaltanix.Zombies.Controller.WorldMap
{
}

namespace Zaltanix.Zombies.Controllers.AR
{
}

namespace Zaltanix.Zombies.Controllers.Agents
{
}

namespace Zaltanix.Zombies.Controllers.Arena
{
}

namespace Zaltanix.Zombies.Controllers.Audio
{
}

namespace Zaltanix.Zombies.Controllers.BaseCamps.Views
{
}

namespace Zaltanix.Zombies.Controllers.CharacterTransfer
{
}

namespace Zaltanix.Zombies.Controllers.Combat.Projectiles
{
}

namespace Zaltanix.Zombies.Controllers.Entities
{
}

namespace Zaltanix.Zombies.Controllers.Gacha
{
}

namespace Zaltanix.Zombies.Controllers.Governments
{
}

namespace Zaltanix.Zombies.Controllers.Items
{
}

namespace Zaltanix.Zombies.Controllers.Leaderboards
{
}

namespace Zaltanix.Zombies.Controllers.Matchmaking
{
}

namespace Zaltanix.Zombies.Controllers.Menus
{
}

namespace Zaltanix.Zombies.Controllers.Modules
{
}

namespace Zaltanix.Zombies.Controllers.PVPMap
{
}

namespace Zaltanix.Zombies.Controllers.Player
{
}

namespace Zaltanix.Zombies.Controllers.Preparation
{
}

namespace Zaltanix.Zombies.Controllers.Repository.Warehouse
{
}

namespace Zaltanix.Zombies.Controllers.Resources.Enums
{
}

namespace Zaltanix.Zombies.Controllers.Scenes
{
}

namespace Zaltanix.Zombies.Controllers.UI
{
}

namespace Zaltanix.Zombies.Coop.Interfaces
{
}

namespace Zaltanix.Zombies.Data.Backend.Source.Rooms
{
}

namespace Zaltanix.Zombies.Data.CallParameters
{
}

namespace Zaltanix.Zombies.Debugging
{
}

namespace Zaltanix.Zombies.Directors
{
}

namespace Zaltanix.Zombies.Enums
{
}

namespace Zaltanix.Zombies.Events.Analytics
{
}

namespace Zaltanix.Zombies.Extensions
{
}

namespace Zaltanix.Zombies.External.Docs
{
}

namespace Zaltanix.Zombies.External.Utils.Data
{
}

namespace Zaltanix.Zombies.Factories.UI
{
}

namespace Zaltanix.Zombies.Gameplay.Characters
{
}

namespace Zaltanix.Zombies.Gameplay.Consumables
{
}

namespace Zaltanix.Zombies.Gameplay.Runes
{
}

namespace Zaltanix.Zombies.Gameplay.Tutorial
{
}

namespace Zaltanix.Zombies.General
{
}

namespace Zaltanix.Zombies.General.Mirolin.Configuration
{
}

namespace Zaltanix.Zombies.Interfaces
{
}

namespace Zaltanix.Zombies.Lightmaping
{
}

namespace Zaltanix.Zombies.Logic.CharacterSystems
{
}

namespace Zaltanix.Zombies.Managers
{
}

namespace Zaltanix.Zombies.Managers.Building
{
}

namespace Zaltanix.Zombies.Managers.Rooms
{
}

namespace Zaltanix.Zombies.Messaging
{
}

namespace Zaltanix.Zombies.Messaging.Battle
{
}

namespace Zaltanix.Zombies.Model.Abilities.Effects
{
}

namespace Zaltanix.Zombies.Model.Activities
{
}

namespace Zaltanix.Zombies.Model.Analytics
{
}

namespace Zaltanix.Zombies.Model.Analytics.Attributes
{
}

namespace Zaltanix.Zombies.Model.Analytics.Dimensions
{
}

namespace Zaltanix.Zombies.Model.Animations
{
}

namespace Zaltanix.Zombies.Model.Appearances
{
}

namespace Zaltanix.Zombies.Model.Appearances.Gachas
{
}

namespace Zaltanix.Zombies.Model.Arena
{
}

namespace Zaltanix.Zombies.Model.Attributes
{
}

namespace Zaltanix.Zombies.Model.Basecamps
{
}

namespace Zaltanix.Zombies.Model.Budget
{
}

namespace Zaltanix.Zombies.Model.Buffs
{
}

namespace Zaltanix.Zombies.Model.Buildings
{
}

namespace Zaltanix.Zombies.Model.Buildings.Components
{
}

namespace Zaltanix.Zombies.Model.Bundles
{
}

namespace Zaltanix.Zombies.Model.Characters.Components
{
}

namespace Zaltanix.Zombies.Model.Combat.Weapons
{
}

namespace Zaltanix.Zombies.Model.Configuration
{
}

namespace Zaltanix.Zombies.Model.Configuration.Gacha
{
}

namespace Zaltanix.Zombies.Model.Configuration.Protocol
{
}

namespace Zaltanix.Zombies.Model.Configuration.Protocol.Exceptions
{
}

namespace Zaltanix.Zombies.Model.Data
{
}

namespace Zaltanix.Zombies.Model.Data.BaseModels.Characters
{
}

namespace Zaltanix.Zombies.Model.Data.BaseModels.Rooms
{
}

namespace Zaltanix.Zombies.Model.Data.BaseModels.Sales
{
}

namespace Zaltanix.Zombies.Model.Entities
{
}

namespace Zaltanix.Zombies.Model.Enums
{
}

namespace Zaltanix.Zombies.Model.Factories.Rooms
{
}

namespace Zaltanix.Zombies.Model.Gacha
{
}

namespace Zaltanix.Zombies.Model.General
{
}

namespace Zaltanix.Zombies.Model.Governments
{
}

namespace Zaltanix.Zombies.Model.Grids
{
}

namespace Zaltanix.Zombies.Model.Instances
{
}

namespace Zaltanix.Zombies.Model.Inventories
{
}

namespace Zaltanix.Zombies.Model.Inventory
{
}

namespace Zaltanix.Zombies.Model.LiveOps
{
}

namespace Zaltanix.Zombies.Model.Login
{
}

namespace Zaltanix.Zombies.Model.Missions
{
}

namespace Zaltanix.Zombies.Model.Navigation
{
}

namespace Zaltanix.Zombies.Model.Notifications
{
}

namespace Zaltanix.Zombies.Model.PVPMaps
{
}

namespace Zaltanix.Zombies.Model.Player
{
}

namespace Zaltanix.Zombies.Model.Players
{
}

namespace Zaltanix.Zombies.Model.Profile
{
}

namespace Zaltanix.Zombies.Model.PvP
{
}

namespace Zaltanix.Zombies.Model.Quest
{
}

namespace Zaltanix.Zombies.Model.Quests
{
}

namespace Zaltanix.Zombies.Model.Resources.Ressources
{
}

namespace Zaltanix.Zombies.Model.Rooms.Defenses
{
}

namespace Zaltanix.Zombies.Model.Rooms.Properties
{
}

namespace Zaltanix.Zombies.Model.Rooms.Resources
{
}

namespace Zaltanix.Zombies.Model.Rooms.Rewards
{
}

namespace Zaltanix.Zombies.Model.Rooms.RoomImprovements
{
}

namespace Zaltanix.Zombies.Model.Rooms.Upgrades
{
}

namespace Zaltanix.Zombies.Model.Server
{
}

namespace Zaltanix.Zombies.Model.Shared
{
}

namespace Zaltanix.Zombies.Model.Skills.Effects
{
}

namespace Zaltanix.Zombies.Model.Skills.Projectiles
{
}

namespace Zaltanix.Zombies.Model.Spells
{
}

namespace Zaltanix.Zombies.Model.Stages
{
}

namespace Zaltanix.Zombies.Model.StatusEffects
{
}

namespace Zaltanix.Zombies.Model.Storage
{
}

namespace Zaltanix.Zombies.Model.Storage.Fragments
{
}

namespace Zaltanix.Zombies.Model.Story
{
}

namespace Zaltanix.Zombies.Model.Summons
{
}

namespace Zaltanix.Zombies.Model.TaskLifetime.Events
{
}

namespace Zaltanix.Zombies.Model.Tournament
{
}

namespace Zaltanix.Zombies.Model.Tutorial
{
}

namespace Zaltanix.Zombies.Model.Unlockables
{
}

namespace Zaltanix.Zombies.Model.Utils
{
}

namespace Zaltanix.Zombies.Model.Warehouses
{
}

namespace Zaltanix.Zombies.ModelLegacy.Characters
{
}

namespace Zaltanix.Zombies.Models.CharacterSkins
{
}

namespace Zaltanix.Zombies.Models.Configuration
{
}

namespace Zaltanix.Zombies.Models.Pets
{
}

namespace Zaltanix.Zombies.Packages.Platform.Singleton
{
}

namespace Zaltanix.Zombies.Parameters.Custom
{
}

namespace Zaltanix.Zombies.Ranking
{
}

namespace Zaltanix.Zombies.Requests.BattleService
{
}

namespace Zaltanix.Zombies.Rooms
{
}

namespace Zaltanix.Zombies.Schemas
{
}

namespace Zaltanix.Zombies.Schemas.Defenses.Components
{
}

namespace Zaltanix.Zombies.Scriptables
{
}

namespace Zaltanix.Zombies.Scripts.Commons
{
}

namespace Zaltanix.Zombies.Services
{
}

namespace Zaltanix.Zombies.Services.Achievements
{
}

namespace Zaltanix.Zombies.Services.MB
{
}

namespace Zaltanix.Zombies.Services.Messaging.Events.Skills
{
}

namespace Zaltanix.Zombies.Services.Repositories
{
}

namespace Zaltanix.Zombies.Services.Rewards.Gacha
{
}

namespace Zaltanix.Zombies.Services.Singleton
{
}

namespace Zaltanix.Zombies.States.BattleScene.UI
{
}

namespace Zaltanix.Zombies.States.Main
{
}

namespace Zaltanix.Zombies.Systems.Analytics
{
}

namespace Zaltanix.Zombies.Systems.EnemySystems
{
}

namespace Zaltanix.Zombies.Systems.InventorySystems
{
}

namespace Zaltanix.Zombies.Systems.Items
{
}

namespace Zaltanix.Zombies.Systems.Offer
{
}

namespace Zaltanix.Zombies.Systems.Rooms.Improvements
{
}

namespace Zaltanix.Zombies.Systems.Rooms.Levels
{
}

namespace Zaltanix.Zombies.Systems.Skills
{
}

namespace Zaltanix.Zombies.Systems.User.Requests
{
}

namespace Zaltanix.Zombies.Tests.Game.Stages
{
}

namespace Zaltanix.Zombies.UI.Events
{
}

namespace Zaltanix.Zombies.UI.Menus.App.Battle
{
}

namespace Zaltanix.Zombies.UI.Menus.Base
{
}

namespace Zaltanix.Zombies.UI.Popups
{
}

namespace Zaltanix.Zombies.UI.Popups.Rooms
{
}

namespace Zaltanix.Zombies.UI.UIModel
{
}

namespace Zaltanix.Zombies.UI.Widgets.App.Arena
{
}

namespace Zaltanix.Zombies.Util
{
}

namespace Zaltanix.Zombies.Utils.Analytics
{
}

namespace Zaltanix.Zombies.Utils.Anim
{
}

namespace Zaltanix.Zombies.Utils.Assets
{
}

namespace Zaltanix.Zombies.Utils.Characters
{
}

namespace Zaltanix.Zombies.Utils.Datas
{
}

namespace Zaltanix.Zombies.Utils.DotweenAnimations
{
}

namespace Zaltanix.Zombies.Utils.Entities.Skill
{
}

namespace Zaltanix.Zombies.Utils.Extensions
{
}

namespace Zaltanix.Zombies.Utils.Extensions.Messaging
{
}

namespace Zaltanix.Zombies.Utils.Factions
{
}

namespace Zaltanix.Zombies.Utils.InApp
{
}

namespace Zaltanix.Zombies.Utils.Logging
{
}

namespace Zaltanix.Zombies.Utils.Messaging
{
}

namespace Zaltanix.Zombies.Utils.Notifications
{
}

namespace Zaltanix.Zombies.Utils.Obstacles
{
}

namespace Zaltanix.Zombies.Utils.Properties
{
}

namespace Zaltanix.Zombies.Utils.Richtext
{
}

namespace Zaltanix.Zombies.Utils.Services
{
}

namespace Zaltanix.Zombies.Utils.UI
{
}

namespace Zaltanix.Zombies.ViewLocators
{
}

namespace Zaltanix.Zombies.Views.Alerts
{
}

namespace Zaltanix.Zombies.Views.Camps
{
}

namespace Zaltanix.Zombies.Views.Characters.VFXs
{
}

namespace Zaltanix.Zombies.Views.Combat.Projectiles
{
}

namespace Zaltanix.Zombies.Views.Effects
{
}

namespace Zaltanix.Zombies.Views.Gachas
{
}

namespace Zaltanix.Zombies.Views.Improvements
{
}

namespace Zaltanix.Zombies.Views.Pathfinder
{
}

namespace Zaltanix.Zombies.Views.Players
{
}

namespace Zaltanix.Zombies.Views.Rooms.Bases
{
}

namespace Zaltanix.Zombies.Views.Rooms.Improvements.Weapons
{
}

namespace Zaltanix.Zombies.Views.Rooms.Items
{
}

namespace Zaltanix.Zombies.Views.Rooms.WorkStations
{
}

namespace Zaltanix.Zombies.Views.Spells
{
}

namespace Zaltanix.Zombies.Widgets.Rooms.Improvements
{
}

namespace ZaltanixCore.Project.Zombies.Model.Characters
{
}

namespace ZaltanixCore.Project.Zombies.Model.Items
{
}

namespace _3rdParty.ZenjectSignalsUnity.Scripts
{
}

namespace extensions.classes
{
}

namespace extensions.patterns.pool.impl
{
}

namespace zaltanix.api
{
}

namespace zaltanix.calls
{
}

namespace zaltanix.characters
{
}

namespace zaltanix.collecting
{
}

namespace zaltanix.collecting.inbox
{
}

namespace zaltanix.configurations
{
}

namespace zaltanix.configurations.data
{
}

namespace zaltanix.core.asset
{
}

namespace zaltanix.core.audio
{
}

namespace zaltanix.core.extensions
{
}

namespace zaltanix.core.game.chat
{
}

namespace zaltanix.core.game.chat.events
{
}

namespace zaltanix.core.game.gacha
{
}

namespace zaltanix.core.messaging
{
}

namespace zaltanix.core.model
{
}

namespace zaltanix.core.model.character
{
}

namespace zaltanix.core.model.squad
{
}

namespace zaltanix.core.service
{
}

namespace zaltanix.corebase.calls
{
}

namespace zaltanix.corebase.calls.items
{
}

namespace zaltanix.corebase.user
{
}

namespace zaltanix.coreserver
{
}

namespace zaltanix.coreserver.calls
{
}

namespace zaltanix.coreserver.calls.battle
{
}

namespace zaltanix.coreserver.calls.battle.character
{
}

namespace zaltanix.coreserver.calls.battle.combat
{
}

namespace zaltanix.coreserver.calls.battle.response
{
}

namespace zaltanix.coreserver.calls.gachas
{
}

namespace zaltanix.coreserver.calls.inapp
{
}

namespace zaltanix.coreserver.calls.inbox
{
}

namespace zaltanix.coreserver.calls.progress
{
}

namespace zaltanix.coreserver.calls.quests
{
}

namespace zaltanix.coreserver.calls.resources
{
}

namespace zaltanix.coreserver.calls.servers
{
}

namespace zaltanix.coreserver.calls.user
{
}

namespace zaltanix.coreserver.config
{
}

namespace zaltanix.coreserver.controllers
{
}

namespace zaltanix.coreserver.error
{
}

namespace zaltanix.coreserver.friends
{
}

namespace zaltanix.coreserver.gachas
{
}

namespace zaltanix.coreserver.model.raw
{
}

namespace zaltanix.coreserver.utils
{
}

namespace zaltanix.export
{
}

namespace zaltanix.facebook
{
}

namespace zaltanix.flow
{
}

namespace zaltanix.gacha
{
}

namespace zaltanix.generic
{
}

namespace zaltanix.gui.texts
{
}

namespace zaltanix.improvements
{
}

namespace zaltanix.inapp
{
}

namespace zaltanix.input
{
}

namespace zaltanix.inventory
{
}

namespace zaltanix.items
{
}

namespace zaltanix.levels
{
}

namespace zaltanix.localpushnotification
{
}

namespace zaltanix.networking
{
}

namespace zaltanix.networking.client
{
}

namespace zaltanix.objectmanager
{
}

namespace zaltanix.ranking
{
}

namespace zaltanix.ranking.services
{
}

namespace zaltanix.resources
{
}

namespace zaltanix.rooms
{
}

namespace zaltanix.services
{
}

namespace zaltanix.sound
{
}

namespace zaltanix.utils
{
}

namespace zaltanix.video
{
}

namespace zaltanix.zombies.protocol
{
}

namespace DigitalRubyShared
{
}

namespace Shapes
{
}

namespace Zaltanix.Core.Game.Base.Sectors
{
}

namespace Zaltanix.Core.Game.Formatters
{
}

namespace Zaltanix.Zombies.Controllers.Config
{
}

namespace Zaltanix.Zombies.Controllers.Taxes
{
}

namespace Zaltanix.Zombies.Controllers.Hordes
{
}

namespace Zaltanix.Zombies.Controllers.News
{
}

namespace Zaltanix.Zombies.Gameplay.Logs
{
}

namespace Game.Model.System
{
}

namespace Zaltanix.Zombies.Views.DataBinders
{
}

namespace DarkTonic.MasterAudio
{
}

namespace Zaltanix.Zombies.Controller.General.Character
{
}

namespace HighlightingSystem
{
}

namespace Coffee.UIExtensions
{
}

namespace Zaltanix.Core.Game.Providers
{
}

namespace Zaltanix.Core.Game.Systems
{
}

namespace UnityEngine.PlayerLoop
{
}

namespace Zaltanix.Zombies.States.Squads
{
}

namespace Zaltanix.Utils
{
}

namespace UnityEngine.XR.iOS
{
}
