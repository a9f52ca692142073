/*
 * Menu that shows every QuestGroup in the injected warehouse through the group controller and
 * parents each resulting view under the groups container; each group view in turn shows its
 * quests.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.Model.Quests;
using UnityEngine;
using UnityEngine.Assertions;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class QuestsMenu : MonoBehaviour
    {
        [SerializeField]
        private Transform _groupsContainer;

        [Inject]
        private QuestsGroupController _questsGroupController;

        [Inject]
        private IWarehouse<QuestGroup> _questsGroupWarehouse;

        public void Show()
        {
            foreach (var g in _questsGroupWarehouse)
            {
                var view = _questsGroupController.Show(g);
                view.transform.SetParent(_groupsContainer);
            }
        }
    }
}
