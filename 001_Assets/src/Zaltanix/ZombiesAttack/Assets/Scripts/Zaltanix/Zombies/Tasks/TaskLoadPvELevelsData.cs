/*
 * Fills the PvE level and chapter warehouses from two JSON text assets, each deserialized as a map
 * from id to static model. The dictionary key becomes the Id of each Level or Chapter.
 */
using System.Collections.Generic;
using zaltanix.json;
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.PvE;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks {
    public class TaskLoadPvELevelsData : Task {
        #region Fields
        [SerializeField]
        public TextAsset chaptersJson;
        
        [SerializeField]
        public TextAsset levelsJson;

        [Inject]
        private IJsonSystem _json;
        
        [Inject]
        private IWarehouse<Level> _levelsWarehouse;

        [Inject]
        private IWarehouse<Chapter> _chaptersWarehouse;


        #endregion

        #region MonoBehaviour
        protected override void DoStart() {
            // Levels are loaded before chapters and each one is resolved as it is registered. They
            // are therefore already in their warehouse when chapter references are resolved.
            var levels = _json.DeserializeObject<IDictionary<string, LevelStaticModel>>(levelsJson.text);
            foreach (var levelData in levels){
                var level = new Level(levelData.Value);
                level.Id = levelData.Key;
                _levelsWarehouse.RegisterAndResolve(level.Id, level);
            }

            var chapters = _json.DeserializeObject<IDictionary<string, ChapterStaticModel>>(chaptersJson.text);
            foreach (var chapterData in chapters){
                var chapter = new Chapter(chapterData.Value);
                chapter.Id = chapterData.Key;
                // Chapters are only registered inside the loop. The single ResolvePending
                // afterwards handles them once every chapter exists.
                _chaptersWarehouse.Register(chapter.Id, chapter);
            }

            _chaptersWarehouse.ResolvePending();
            this.Complete();
        }

        #endregion

    }
}
