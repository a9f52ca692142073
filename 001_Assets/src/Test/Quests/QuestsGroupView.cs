/*
 * Shows a quest group: its Id as the title, plus one child QuestView per non-null quest entry,
 * requested from the injected QuestController and parented under the quests container. The child
 * views are kept in a list so Clean can free each one and empty the list.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Frameworks.MVC;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class QuestsGroupView : View<QuestGroup>
    {
        [SerializeField]
        private TextMeshProUGUI _titleLabel;

        [SerializeField]
        private Transform _questsContainer;

        [Inject]
        private QuestController _questController;

        private List<QuestView> _questsViews;

        protected override void Show(QuestGroup model)
        {
            _titleLabel.text = model.Id;

            // Created on the first Show, then reused and emptied by Clean.
            if (_questsViews == null)
            {
                _questsViews = new List<QuestView>();
            }

            foreach (var q in model.Quests)
            {
                // Entries with a null value are skipped and get no view.
                if (q.Value == null)
                {
                    continue;
                }

                var view = _questController.Show(q.Value);
                view.transform.SetParent(_questsContainer);
                _questsViews.Add(view);
            }
        }

        public override void Clean()
        {
            for (int i = 0; i < _questsViews.Count; ++i)
            {
                _questController.FreeView(_questsViews[i]);
            }
            _questsViews.Clear();
        }
    }
}
