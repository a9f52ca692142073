using System;
using System.Collections.Generic;
using zaltanix;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Calls;
using Zaltanix.Frameworks.Clans.Model;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Systems
{
    public class ClanSystem
    {
        private const string NoClan = "none";

        [Inject(Id = "localplayer")] private UserModel _player;
        [Inject(Id = "localplayer", Optional = true)] private IClansContainer _clansContainer;
        [Inject] private IWarehouse<IClan> _clansWarehouse;
        [Inject] private ClanFactory _clanFactory;
        [Inject] private CallFactory _callFactory;
        [Inject] private ServerTimeController _serverTime;

        private int _joinAvailableAt;

        public bool IsMember()
        {
            return !string.IsNullOrEmpty(_player.clanId) && _player.clanId != NoClan;
        }

        public bool IsLeader(string memberId, string clanId)
        {
            IClan clan = _clansWarehouse.Find(clanId);
            return clan != null && !string.IsNullOrEmpty(memberId) && clan.LeaderId == memberId;
        }

        public bool CanKickPlayers()
        {
            return IsMember() && IsLeader(_player.id_user, _player.clanId);
        }

        public int CalculateRemainigTimeToJoin()
        {
            return Math.Max(0, _joinAvailableAt - _serverTime.GetServerTimestamp());
        }

        public void RefreshWarehouses()
        {
            if (_clansContainer == null)
            {
                return;
            }
            foreach (string clanId in _clansContainer.Clans)
            {
                Store(_clansContainer.GetClan(clanId));
            }
        }

        public void FindSuggestions(Action<IEnumerable<IClan>, EClanOperationError> callback)
        {
            SendForClans(_callFactory.Create<CallClanSuggestions>(), callback);
        }

        public void Find(string name, Action<IEnumerable<IClan>, EClanOperationError> callback)
        {
            CallClanFind call = _callFactory.Create<CallClanFind>();
            call.name = name.Trim();
            SendForClans(call, callback);
        }

        public void GetClan(string clanId, Action<IClan, EClanOperationError> callback)
        {
            CallClanGet call = _callFactory.Create<CallClanGet>();
            call.clanId = clanId;
            SendForClan(call, callback);
        }

        public void Create(string name, string description, Dictionary<string, string> visuals, Action<IClan, EClanOperationError> callback)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
            {
                callback?.Invoke(null, EClanOperationError.InvalidName);
                return;
            }
            if (IsMember())
            {
                callback?.Invoke(null, EClanOperationError.AlreadyInClan);
                return;
            }
            CallClanCreate call = _callFactory.Create<CallClanCreate>();
            call.name = name.Trim();
            call.description = description ?? string.Empty;
            call.visuals = visuals;
            SendForClan(call, callback);
        }

        public void Join(string clanId, Action<IClan, EClanOperationError> callback)
        {
            if (IsMember())
            {
                callback?.Invoke(null, EClanOperationError.AlreadyInClan);
                return;
            }
            CallClanJoin call = _callFactory.Create<CallClanJoin>();
            call.clanId = clanId;
            SendForClan(call, callback);
        }

        public void Leave(string clanId, Action<EClanOperationError> callback)
        {
            CallClanLeave call = _callFactory.Create<CallClanLeave>();
            call.clanId = clanId;
            call.Call(reply =>
            {
                _clansWarehouse.Unregister(clanId);
                callback?.Invoke(EClanOperationError.OK);
            }, reply => callback?.Invoke(ToError((CallClanBase) reply)));
        }

        public void KickPlayer(string clanId, string memberId, Action<EClanOperationError> callback)
        {
            if (!IsLeader(_player.id_user, clanId))
            {
                callback?.Invoke(EClanOperationError.NotLeader);
                return;
            }
            CallClanKick call = _callFactory.Create<CallClanKick>();
            call.clanId = clanId;
            call.memberId = memberId;
            call.Call(reply =>
            {
                Store(((CallClanKick) reply).clan);
                callback?.Invoke(EClanOperationError.OK);
            }, reply => callback?.Invoke(ToError((CallClanBase) reply)));
        }

        private void SendForClans(CallClanBase call, Action<IEnumerable<IClan>, EClanOperationError> callback)
        {
            call.Call(reply =>
            {
                List<IClan> found = new List<IClan>();
                foreach (ClanDynamicModel data in ((CallClanBase) reply).clans ?? new List<ClanDynamicModel>())
                {
                    IClan clan = Store(data);
                    if (clan != null)
                    {
                        found.Add(clan);
                    }
                }
                callback?.Invoke(found, EClanOperationError.OK);
            }, reply => callback?.Invoke(new List<IClan>(), ToError((CallClanBase) reply)));
        }

        private void SendForClan(CallClanBase call, Action<IClan, EClanOperationError> callback)
        {
            call.Call(reply =>
            {
                IClan clan = Store(((CallClanBase) reply).clan);
                callback?.Invoke(clan, clan == null ? EClanOperationError.ClanNotFound : EClanOperationError.OK);
            }, reply => callback?.Invoke(null, ToError((CallClanBase) reply)));
        }

        private IClan Store(ClanDynamicModel data)
        {
            if (data == null || string.IsNullOrEmpty(data.id))
            {
                return null;
            }
            IClan clan = _clansWarehouse.Find(data.id);
            if (clan == null)
            {
                clan = _clanFactory.Create();
                clan.AssociateWith(data);
                _clansWarehouse.RegisterAndResolve(data.id, clan);
            }
            else
            {
                clan.AssociateWith(data);
            }
            return clan;
        }

        private EClanOperationError ToError(CallClanBase call)
        {
            switch (call.errorCode)
            {
                case ErrorCodes.ClanInCooldownToLeave:
                    _joinAvailableAt = _serverTime.GetServerTimestamp() + call.timeToJoin;
                    return EClanOperationError.InCooldownToLeave;
                case ErrorCodes.ClanNotFound:
                    return EClanOperationError.ClanNotFound;
                case ErrorCodes.ClanFull:
                    return EClanOperationError.ClanFull;
                case ErrorCodes.ClanNameInUse:
                    return EClanOperationError.NameInUse;
                case ErrorCodes.ClanInvalidName:
                    return EClanOperationError.InvalidName;
                case ErrorCodes.ClanAlreadyMember:
                    return EClanOperationError.AlreadyInClan;
                case ErrorCodes.ClanNotMember:
                    return EClanOperationError.NotInClan;
                case ErrorCodes.ClanNotLeader:
                    return EClanOperationError.NotLeader;
                default:
                    return EClanOperationError.ServerError;
            }
        }
    }
}
