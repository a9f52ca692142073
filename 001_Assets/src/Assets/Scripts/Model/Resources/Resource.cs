/*
 * Resource model built from its template, with `Id` copied from `template.id`. Rarity is derived
 * rather than stored: premium resources report `Epic` and all others report `Common`.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Utils.Behaviours;
using zaltanix.resources;

namespace Zaltanix.Zombies.Model.Resources
{
    public class Resource : IModel, IRarityRelated
    {
        public Resource(ResourceStaticModel template)
        {
            this.Template = template;

            this.Id = template.id;
        }

        public ResourceStaticModel Template { get; private set; }
        public string Id { get; set; }

        public ERarity Rarity
        {
            get
            {
                if (Template.premium)
                {
                    return ERarity.Epic;
                }

                return ERarity.Common;
            }
        }
    }
}
