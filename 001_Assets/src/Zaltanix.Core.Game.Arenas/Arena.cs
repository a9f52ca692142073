using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Arenas
{
    public class Arena : IModel
    {
        public Arena(ArenaStaticModel template)
        {
            Template = template;
        }

        public ArenaStaticModel Template { get; private set; }

        public string Id
        {
            get { return Template.id; }
        }

        public Progress Progress { get; set; }
    }
}
