/*
 * Squad model that pairs a serialized record (an id plus character ids, one per slot) with an
 * array of loaded Character objects sized from that record's slots. Slots are addressed by index.
 * Reads outside the range give null or an empty string instead of throwing. Assigning a slot
 * writes both arrays so they stay in step.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Models.CharacterSkins;
using Zaltanix.Zombies.Model.Characters;
using Newtonsoft.Json;

namespace Zaltanix.Zombies.Model.Squads
{
    public class Squad : IModel
    {
        public SquadDynamicModel Data { get; private set; }
        /// <summary>
        /// Created with the same length as Data.characterIds, so slot i here matches id i there.
        /// </summary>
        public Character[] Characters { get; protected set; }

        public string Id
        {
            get
            {
                return Data.id;
            }
            set
            {
                Data.id = value;
            }
        }
        /// <summary>
        /// Counts only slots whose id is non-empty, so gaps are skipped. For example, ids {"a",
        /// null, ""} give 1.
        /// </summary>
        public int CharactersCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < Data.characterIds.Length; i++)
                {
                    if (!string.IsNullOrEmpty(Data.characterIds[i]))
                        count++;
                }
                return count;
            }
        }

        public Squad(SquadDynamicModel data)
        {
            Data = data;
            Characters = new Character[Data.characterIds.Length];
        }

        /// <summary>
        /// Grows each array on its own test to the given capacity and copies existing entries to
        /// the same indices. It never shrinks: a smaller capacity leaves both arrays as they are.
        /// </summary>
        public void ResizeCharacters(int capacity)
        {
            if (Data.characterIds.Length < capacity)
            {
                var dynamicArray = new string[capacity];
                if (Data.characterIds != null)
                {
                    for (var i = 0; i < Data.characterIds.Length; i++)
                    {
                        dynamicArray[i] = Data.characterIds[i];
                    }
                }
                Data.characterIds = dynamicArray;
            }

            if (Characters.Length < capacity)
            {
                var characters = new Character[capacity];
                if (Characters != null)
                {
                    for (var i = 0; i < Characters.Length; i++)
                    {
                        characters[i] = Characters[i];
                    }
                }
                Characters = characters;
            }
        }

        public Character GetCharacter(int slotIndex)
        {
            if (slotIndex < 0)
                return null;
            if (slotIndex >= Characters.Length)
                return null;

            return Characters[slotIndex];
        }
        public string GetCharacterId(int slotIndex)
        {
            if (slotIndex < 0)
                return string.Empty;
            if (slotIndex >= Data.characterIds.Length)
                return string.Empty;

            return Data.characterIds[slotIndex];
        }
        /// <summary>
        /// Replaces whatever was in the slot, both the object and its stored id. The bound is
        /// checked against Characters only.
        /// </summary>
        public bool AssignCharacter(Character character, int slotIndex)
        {
            if (slotIndex < 0)
                return false;
            if (slotIndex >= Characters.Length)
                return false;

            Characters[slotIndex] = character;
            Data.characterIds[slotIndex] = character.Id;
            return true;
        }
        /// <summary>
        /// Matches against loaded Character objects, not stored ids, so a slot that has only an id
        /// is not found.
        /// </summary>
        public bool IsCharacterInSquad(string characterId)
        {
            for (int i = 0; i < Characters.Length; i++)
            {
                var character = Characters[i];
                if (character == null)
                    continue;
                if (character.Id == characterId)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Plain serialized record; a null or empty entry in characterIds marks an empty slot.
    /// </summary>
    public class SquadDynamicModel
    {
        public string id;
        public string[] characterIds;
    }
}
