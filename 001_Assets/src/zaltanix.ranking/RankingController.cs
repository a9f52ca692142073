using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using UnityEngine;
using Zenject;

namespace zaltanix.ranking
{
    public class RankingController<T> : IRankingController where T : class, IRankingModel
    {
        [JsonProperty("rankings")]
        private Dictionary<string, T> _rankings = new Dictionary<string, T>();

        private readonly Dictionary<string, T> _received = new Dictionary<string, T>();
        private readonly Dictionary<string, float> _receivedAt = new Dictionary<string, float>();

        [Inject(Optional = true)] private RankingSettings _settings;
        [Inject(Optional = true)] private CallFactory _callFactory;

        public void Initialize()
        {
            _received.Clear();
            _receivedAt.Clear();
            Stamp();
        }

        public T GetRanking(string id)
        {
            T ranking;
            return _rankings.TryGetValue(id, out ranking) ? ranking : null;
        }

        public bool IsRankingExpired(string id)
        {
            float at;
            if (!_rankings.ContainsKey(id) || !_receivedAt.TryGetValue(id, out at))
            {
                return true;
            }
            float expiration = _settings != null ? _settings.expirationSeconds : 0f;
            return Time.realtimeSinceStartup - at >= expiration;
        }

        public void RefreshRanking(string id, Action onSuccess, Action onFail)
        {
            if (_callFactory == null)
            {
                onFail?.Invoke();
                return;
            }
            CallGetRanking call = _callFactory.Create<CallGetRanking>();
            call.rankingController = this;
            call.RankingId = id;
            call.Call(ok => onSuccess?.Invoke(), fail => onFail?.Invoke());
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Stamp();
        }

        private void Stamp()
        {
            foreach (KeyValuePair<string, T> ranking in _rankings)
            {
                T known;
                if (!_received.TryGetValue(ranking.Key, out known) || !ReferenceEquals(known, ranking.Value))
                {
                    _received[ranking.Key] = ranking.Value;
                    _receivedAt[ranking.Key] = Time.realtimeSinceStartup;
                }
            }
        }
    }
}
