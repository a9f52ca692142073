/*
 * Game-specific user model on top of the core one. It merges resource balances during JSON
 * deserialization and converts a premium resource into another resource through a server call. It
 * also formats nicknames for display. Helpers are injected by Zenject, and the nested Factory lets
 * the container create instances.
 */
using zaltanix.buildings;
using zaltanix.coreserver.calls;
using Zaltanix.Assets.Zaltanix.Zombies.Calls.Sales;
using zaltanix.corebase;
using zaltanix.ui;
using Zaltanix.Assets.Zaltanix.Zombies.Calls.Characters;
using Zaltanix.Kernel;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Gameplay.Characters;
using Zaltanix.Zombies.States;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Login;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Models.CharacterSkins;
using Zaltanix.Zombies.Models.Pets;
using Zaltanix.Zombies.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using Zaltanix.Zombies.Gameplay.Tutorial;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.User
{
    public class UserModel : zaltanix.corebase.user.UserModel
    {
        public class Factory : Factory<UserModel>
        {

        }

        /// <summary>
        /// Replace makes Json.NET build a new dictionary and pass it to the setter, instead of
        /// filling the existing one, so the setter can merge. Existing keys get the new number
        /// pushed into their current ReactiveProperty, so subscribers stay attached and are
        /// notified. New keys are added with the incoming property object. Keys missing from the
        /// input are kept.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public new Dictionary<string, ReactiveProperty<int>> resources
        {
            get
            {
                return base._resources;
            }
            set
            {
                foreach (var keyValue in value)
                {
                    // An incoming supplies value of 0 sets the flag; nothing here ever clears it.
                    if (keyValue.Key == "supplies" && keyValue.Value.Value == 0)
                        emptiedSupplies = true;

                    if (base._resources.ContainsKey(keyValue.Key))
                    {
                        base._resources[keyValue.Key].Value = keyValue.Value.Value;
                    }
                    else
                    {
                        base._resources.Add(keyValue.Key, keyValue.Value);
                    }
                }
            }
        }

        // Helpers
        [Inject] private global::Zaltanix.Assets.Zaltanix.Zombies.Calls.Sales.CallUserConvertResourceWithoutLimit.Factory _callConvertFactory;
        [Inject] protected BuildingSystem _buildingSystem;
        [Inject] protected IMessageBusGlobalSubscriber dispatcher;
        public bool freeBuilderClaimed;
        public bool emptiedSupplies;
        public int tutorialFinishTime = -1;

        public string lastBattleToken = string.Empty;

        /// <summary>
        /// Asks the building system for the premium price of the requested amount. Only when the
        /// current premium balance is strictly greater than that price does it send the call and
        /// return true. On server success the optional callback runs; on failure a SyncErrorEvent
        /// is sent to the dispatcher. For example, a balance of 100 against a price of 100 returns
        /// false and sends nothing.
        /// </summary>
        public bool ConvertResourcesFromPremium(string premiumResource, string resourceName, int amount, ResourcesController.OnResourceProvided _successCallback = null)
        {
            var call = _callConvertFactory.Create();

            var premiumCost = _buildingSystem.GetPremiumForResource(resourceName, amount);
            if (resources[premiumResource].Value > premiumCost)
            {
                call.amount = amount;
                call.resource = resourceName;
                call.Call((CallBase callObject) =>
                {
                    if (_successCallback != null) _successCallback();

                }, (CallBase callObject) =>
                {
                    dispatcher.Notify(default(SyncErrorEvent));
                });

                // Runs right after the call is issued, before either callback, so both balances
                // change at once. The failure callback only sends the error event.
                resources[premiumResource].Value -= premiumCost;
                resources[resourceName].Value += amount;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits on '#'. With no '#' the nick is returned unchanged. Otherwise the parts before
        /// the last one are joined without their '#', and the last part is appended as a small grey
        /// rich-text tag. For example, "Ann#1234" becomes "Ann
        /// &lt;size=14&gt;&lt;color=#646464&gt;#1234&lt;/color&gt;&lt;/size&gt;", and "a#b#c" keeps
        /// "ab" before the "#c" tag.
        /// </summary>
        public static string FormatNick(string nick)
        {
            string[] licenseSelector = nick.Split(new []{ '#' });

            if (licenseSelector.Length == 1)
                return nick;

            var description = string.Empty;
            for (int i = 0; i < licenseSelector.Length - 1; i++)
            {
                description += licenseSelector[i];
            }

            description += " <size=14><color=#646464>#" + licenseSelector[licenseSelector.Length - 1] + "</color></size>";

            return description;
        }
    }
}
