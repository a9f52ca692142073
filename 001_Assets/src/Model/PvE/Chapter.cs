/*
 * Chapter model holding its template, its `Level` objects and a progress record. `IsCompleted`
 * requires every level to be completed, so an empty `Levels` array counts as completed. `Id` reads
 * and writes straight through to the template.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using System;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Core.Game.Base.Model.Progress;

namespace Zaltanix.Zombies.Model.PvE
{
    public class Chapter : IModel
    {
        public Chapter()
        {
        }

        public Chapter(ChapterStaticModel template)
        {
            this.Template = template;
        }

        public string Id
        {
            get { return Template.id; }
            set { Template.id = value; }
        }

        public ChapterStaticModel Template { get; private set; }
        public Chapter[] ChaptersRequired { get; private set; }
        public Level[] Levels { get; set; }
        public Core.Game.Base.Model.Progress.Progress Progress { get; set; }
        public bool IsCompleted
        {
            get
            {
                for(int i = 0; i < Levels.Length; i++)
                {
                    if (!Levels[i].IsCompleted)
                    {
                        return false;
                    }
                }

                return true;
            }
        }
        public Level CurrentLevel
        {
            get
            {
                int levelIndex = CurrentLevelIndex;
                return Levels[levelIndex];
            }
        }
        /// <summary>
        /// Clamps the stored level to the last index. For example, 3 levels with `currentLevel` 5
        /// give index 2. Negative values aren't clamped, and with no levels the index becomes -1,
        /// so `CurrentLevel` then throws `IndexOutOfRangeException`.
        /// </summary>
        public int CurrentLevelIndex
        {
            get
            {
                int levelIndex = Progress.Data.currentLevel;
                levelIndex = Mathf.Min(levelIndex, Levels.Length - 1);
                return levelIndex;
            }
        }
    }
}
