using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Frameworks.Achievements.Model;
using Zenject;

namespace Zaltanix.Frameworks.Achievements.Systems
{
    public class AchievementSystem : IAchievementSystem
    {
        [Inject] private IAchievementsContainer _container;
        [Inject] private IAuthenticationSystem _authenticationSystem;

        private readonly HashSet<string> _pending = new HashSet<string>();
        private readonly HashSet<string> _unlocked = new HashSet<string>();

        public void Unlock(string name)
        {
            string nativeId = _container.GetAchivementNativeId(name);
            if (string.IsNullOrEmpty(nativeId))
            {
                UnityEngine.Debug.LogWarning("Achievement " + name + " has no id on this platform");
                return;
            }
            if (!_unlocked.Contains(nativeId))
            {
                _pending.Add(nativeId);
            }
            if (!_authenticationSystem.IsAuthenticated())
            {
                return;
            }
            foreach (string id in new List<string>(_pending))
            {
                Report(id);
            }
        }

        private void Report(string nativeId)
        {
            System.Action<bool> onReported = success =>
            {
                if (success)
                {
                    _pending.Remove(nativeId);
                    _unlocked.Add(nativeId);
                }
            };
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Social.ReportProgress(nativeId, 100.0, onReported);
            }
            else
            {
                PlayGamesPlatform.Instance.ReportProgress(nativeId, 100.0, onReported);
            }
        }
    }
}
