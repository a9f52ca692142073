/*
 * PvE level model holding its template, a completion flag and a base camp. `Id` writes through to
 * the template, so anything sharing that template sees the change. With the parameterless
 * constructor, `Template` is null and `Id` throws.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using Zaltanix.Zombies.Model.BaseCamps;

namespace Zaltanix.Zombies.Model.PvE
{
    public class Level : IModel
    {
        public Level()
        {
        }

        public Level(LevelStaticModel template)
        {
            this.Template = template;
        }

        public string Id
        {
            get { return Template.id; }
            set { Template.id = value; }
        }

        public LevelStaticModel Template { get; private set; }
        public bool IsCompleted { get; set; }
        public BaseCamp BaseCamp { get; set; }
    }
}
