using Newtonsoft.Json;
using UniRx;

namespace zaltanix.core.model.character
{
    public class CharacterDynamicModel
    {
        [JsonIgnore] public readonly ReactiveProperty<int> rxLevel = new ReactiveProperty<int>();
        [JsonIgnore] public readonly ReactiveProperty<int> rxXp = new ReactiveProperty<int>();

        public string id;
        public string templateId;
        public string[] inventories = new string[0];
        public string[] equipped_items = new string[0];
        public ReactiveProperty<float> current_health = new ReactiveProperty<float>();

        public int level
        {
            get { return rxLevel.Value; }
            set { rxLevel.Value = value; }
        }

        public int xp
        {
            get { return rxXp.Value; }
            set { rxXp.Value = value; }
        }
    }
}
