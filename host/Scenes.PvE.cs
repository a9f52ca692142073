using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Views.PvE;

namespace Zaltanix.Zombies.Host
{
    // The PvE chapters: the city scene holds the world map menu (stacked in its Map state) and the button that shows it; a chapter view's button and
    // the attack widget's button call their methods; the PvE result popup shows its continue button once the server has answered.
    public static partial class Scenes
    {
        private static void ConfigurePvE(SceneBuilder scene)
        {
            ChapterView chapter = SceneBuilder.Prefab(typeof(ChapterView)).GetComponent<ChapterView>();
            Clicks.Join((chapter.GetComponent<Button>() ?? chapter.gameObject.AddComponent<Button>()).onClick, chapter, "OnClick");
            PveBattleResultPopup result = Menu<PveBattleResultPopup>("UI_PveBattleResultPopup");
            Child(result, "widgetContainer");
            JoinButton<PveBattleResultPopup>("UI_PveBattleResultPopup", "widgetContainer/ContinueButton", "OnAcceptButtonClick");
            Clicks.Join(result.GetComponent<DoozyUI.UIElement>().onInAnimationsStart, result, "OnInAnimationStart");
            PlunderedWarehouseIconsWidget icons = result.plunderedWarehouseIconsWidget;
            if (icons.warehouseIcons.Length == 0)
            {
                icons.warehouseIcons = Enumerable.Range(0, 3).Select(i => NewChild(icons.transform, "warehouseIcon" + i, Vector3.zero).gameObject.AddComponent<Image>()).ToArray();
            }
            if (scene.Get<Zaltanix.Zombies.Tasks.TaskLoadPvELevelsData>() == null)
            {
                return;
            }
            GameObject prefab = SceneBuilder.Prefab("UI_WorldMapMenu", typeof(WorldMapMenu));
            WorldMapMenu map = prefab.GetComponent<WorldMapMenu>();
            map.State = UIController.EState.Map;
            SceneBuilder.Set(map, "_needToBeStacked", true);
            DoozyUI.UIElement element = prefab.GetComponent<DoozyUI.UIElement>();
            element.elementName = "UI_WorldMapMenu";
            element.startHidden = true;
            for (int i = 0; i < 3; i++)
            {
                NewChild(map.chaptersPositionsHolder, "chapterPosition" + i, new Vector3(300f * i, 0f, 0f));
            }
            SceneBuilder.Set(map.pveAttackWidget, "_uiElement", map.pveAttackWidget.gameObject.AddComponent<DoozyUI.UIElement>());
            Clicks.Join(map.pveAttackWidget.AttackButton.gameObject.AddComponent<Button>().onClick, map.pveAttackWidget, "OnAttackButtonClicked");
            Transform canvas = scene.Get<UIController>().transform;
            map = Object.Instantiate(map, canvas);
            map.name = "UI_WorldMapMenu";
            Clicks.Join(NewChild(canvas, "worldMapButton", Vector3.zero).gameObject.AddComponent<Button>().onClick, map, "Show");
        }
    }
}
