/*
 * Holds one clan member's data as a model that Newtonsoft.Json can fill, mapping the JSON key "id"
 * onto Id.
 */
using Zaltanix.Frameworks.MVC;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Model
{
    public class ClanMember : IClanMember, IModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// These have no JsonProperty attribute, so they bind by their own names.
        /// </summary>
        public string nick { get; set; }
        public int elo { get; set; }
        public int level { get; set; }
    }
}
