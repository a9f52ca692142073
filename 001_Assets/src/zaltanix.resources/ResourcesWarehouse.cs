using System;
using System.Collections.Generic;
using System.Linq;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.resources
{
    public class ResourcesWarehouse
    {
        [Inject(Optional = true)] private IGameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer", Optional = true)] private UserModel _userModel;

        private readonly Dictionary<string, ResourceStaticModel> _templates = new Dictionary<string, ResourceStaticModel>();
        private readonly Dictionary<string, int> _amounts = new Dictionary<string, int>();
        private string _premiumId;

        public IEnumerable<string> Ids
        {
            get
            {
                IEnumerable<string> ids = _templates.Keys.Concat(_amounts.Keys);
                if (_userModel != null)
                {
                    ids = ids.Concat(_userModel.resources.Keys);
                }
                return ids.Distinct().ToList();
            }
        }

        public void AddTemplate(ResourceStaticModel template)
        {
            _templates[template.id] = template;
        }

        public ResourceStaticModel GetTemplate(string id)
        {
            if (id == null)
            {
                return null;
            }
            ResourceStaticModel template;
            if (_templates.TryGetValue(id, out template))
            {
                return template;
            }
            return _gameStaticModel != null ? _gameStaticModel.GetResource(id) : null;
        }

        public int Get(string id)
        {
            int amount;
            return id != null && _amounts.TryGetValue(id, out amount) ? amount : 0;
        }

        public void Set(string id, int amount)
        {
            _amounts[id] = amount;
        }

        public string GetPremiumId()
        {
            if (_premiumId == null)
            {
                foreach (string id in Ids)
                {
                    ResourceStaticModel template = GetTemplate(id);
                    if (template != null && template.premium)
                    {
                        _premiumId = id;
                        break;
                    }
                }
            }
            return _premiumId;
        }

        public int CalculateConversionToPremium(string id, int amount)
        {
            if (amount <= 0)
            {
                return 0;
            }
            ResourceStaticModel template = GetTemplate(id);
            if (template == null)
            {
                return 0;
            }
            if (template.premium)
            {
                return amount;
            }
            return (int)Math.Ceiling(amount * (double)template.premium_conversion);
        }
    }
}
