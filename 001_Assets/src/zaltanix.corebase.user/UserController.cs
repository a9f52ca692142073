using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using zaltanix.buildings;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace zaltanix.corebase.user
{
    public class UserController : MonoController<UserModel, UserView>
    {
        private const string MainBuildingPrefix = "MAIN_BUILDING-";

        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject(Optional = true)] private BuildingSystem _buildingSystem;
        [Inject(Optional = true)] private BuildingsController _buildingsController;

        private readonly List<IDisposable> _localSubscriptions = new List<IDisposable>();

        [Inject]
        private void OnInject()
        {
            Show(_userModel);
        }

        public string GetIdUser()
        {
            return _userModel.id_user;
        }

        public string GetNick()
        {
            return _userModel.nick.Value;
        }

        public int GetElo()
        {
            return _userModel.elo.Value;
        }

        public int GetUserCurrentLevel()
        {
            if (_buildingsController == null)
            {
                return 0;
            }
            string mainBuildingId = string.IsNullOrEmpty(_buildingsController.main_building_id) ? MainBuildingPrefix + _userModel.id_user : _buildingsController.main_building_id;
            BuildingDynamicModel mainBuilding = _buildingsController.GetData(mainBuildingId);
            return mainBuilding == null ? 0 : Mathf.Max(0, mainBuilding.level);
        }

        public int GetResourceAmount(string resourceId)
        {
            ReactiveProperty<int> resource;
            return resourceId != null && _userModel.resources.TryGetValue(resourceId, out resource) ? resource.Value : 0;
        }

        public int SpendResource(string resourceId, int amount)
        {
            ReactiveProperty<int> resource = _userModel.GetResource(resourceId);
            if (amount < 0 || resource.Value < amount)
            {
                return -1;
            }
            resource.Value -= amount;
            return resource.Value;
        }

        public int AddResourceAmount(string resourceId, int amount)
        {
            ReactiveProperty<int> resource = _userModel.GetResource(resourceId);
            int capacity = _buildingSystem == null ? 0 : _buildingSystem.GetMaxCapacity(resourceId);
            int added = amount;
            if (capacity > 0 && amount > 0)
            {
                added = Mathf.Max(0, Mathf.Min(amount, capacity - resource.Value));
            }
            resource.Value += added;
            return added;
        }

        public IDisposable SubscribeLocal(string resourceId, Action<int> onChange)
        {
            IDisposable subscription = _userModel.GetResource(resourceId).Subscribe(onChange);
            _localSubscriptions.Add(subscription);
            return subscription;
        }

        public void UnSubscribeLocal(IDisposable subscription)
        {
            if (subscription == null)
            {
                return;
            }
            _localSubscriptions.Remove(subscription);
            subscription.Dispose();
        }

        public void UnSubscribeLocalAll()
        {
            foreach (IDisposable subscription in _localSubscriptions)
            {
                subscription.Dispose();
            }
            _localSubscriptions.Clear();
        }

        protected override UserView ProvideView()
        {
            if (ViewPrefab != null)
            {
                return base.ProvideView();
            }
            GameObject view = new GameObject("UserView");
            view.transform.SetParent(ViewParent != null ? ViewParent : transform, false);
            return view.AddComponent<UserView>();
        }
    }
}
