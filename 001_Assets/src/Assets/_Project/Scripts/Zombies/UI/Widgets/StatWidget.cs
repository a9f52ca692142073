/*
 * Shows one configured stat for a character and item pair: a base value, and a signed delta at a
 * compared pair of levels. Every value comes from CharacterStats.GetStat, using the stored
 * Character and Item with either the base levels or the compared levels. ShowBase sets the name
 * and icon from the stat's enum name and, when not animated, writes the base value and compares at
 * the same levels, which leaves the delta empty. CompareWith and its two helpers record new
 * compared levels and write the delta. TransitionToComparedValues counts the labels over to the
 * compared state, then calls ShowBase so the compared levels become the new base.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class StatWidget : MonoBehaviour
    {
        [Header("Parameters")]

        [SerializeField]
        private CharacterStats.EStat _stat;

        [SerializeField]
        private float _animationDuration;

        [SerializeField]
        private AnimationCurve _animationSpeed;

        /// <summary>
        /// The three formats each receive one float. The negative format receives the delta with
        /// its minus sign.
        /// </summary>
        [SerializeField]
        private string _valueFormat;

        [SerializeField]
        private string _positiveDeltaValueFormat;

        [SerializeField]
        private string _negativeDeltaValueFormat;

        /// <summary>
        /// Played at the start of the transition; an empty string plays nothing.
        /// </summary>
        [SerializeField]
        private string _soundOnComfirmation;

        [Header("References")]

        [SerializeField]
        private LocalizedLabel _nameLabel;

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private TMPro.TextMeshProUGUI _baseValueLabel;

        [SerializeField]
        private TMPro.TextMeshProUGUI _deltaValueLabel;

        [Inject]
        private IconManager _iconManager;

        [Inject]
        private AudioSystem _audioSystem;

        private Sequence _sequence;

        private float _currentBaseValue;

        private float _currentDeltaValue;

        public IStatRelated Character { get; private set; }

        public Item Item { get; private set; }

        public int CharacterBaseLevel { get; private set; }

        public int CharacterComparedLevel { get; private set; }

        public int ItemBaseLevel { get; private set; }

        public int ItemComparedLevel { get; private set; }

        /// <summary>
        /// Recomputed on every access from the current levels; nothing is cached.
        /// </summary>
        public float BaseValue => CharacterStats.GetStat(_stat, Character, CharacterBaseLevel, Item, ItemBaseLevel);

        public float ComparedValue => CharacterStats.GetStat(_stat, Character, CharacterComparedLevel, Item, ItemComparedLevel);        

        /// <summary>
        /// Base 10 and compared 12.5 give 2.5.
        /// </summary>
        public float DeltaValue => ComparedValue - BaseValue;

        public void ShowBase(IStatRelated character, int characterLevel, Item item, int itemLevel, bool animated = false)
        {
            Character = character;
            Item = item;

            _nameLabel.key = _stat.ToString();
            _nameLabel.Localize();
            _icon.sprite = _iconManager.Get(_stat.ToString());

            if (animated)
                ShowBaseAnimated(character, characterLevel, item, itemLevel);
            else
                ShowBaseInstant(character, characterLevel, item, itemLevel);
        }

        /// <summary>
        /// Changes only the character level and keeps the item's compared level, so the two can be
        /// changed one at a time.
        /// </summary>
        public void CompareWithCharacterLevel(int level, bool animated = false)
        {
            CompareWith(level, ItemComparedLevel, animated);
        }

        public void CompareWithItemLevel(int level, bool animated = false)
        {
            CompareWith(CharacterComparedLevel, level, animated);
        }

        public void CompareWith(int characterLevel, int itemLevel, bool animated = false)
        {
            if (animated)
                CompareWithAnimated(characterLevel, itemLevel);
            else
                CompareWithInstant(characterLevel, itemLevel);
        }

        private void ShowBaseInstant(IStatRelated character, int characterLevel, Item item, int itemLevel)
        {
            var value = CharacterStats.GetStat(_stat, character, characterLevel, item, itemLevel);
            _baseValueLabel.text = string.Format(_valueFormat, value);

            CharacterBaseLevel = characterLevel;
            ItemBaseLevel = itemLevel;

            // Comparing at the base levels themselves gives a zero delta, an empty delta label,
            // and compared levels equal to the base.
            CompareWith(characterLevel, itemLevel);
        }

        private void ShowBaseAnimated(IStatRelated character, int characterLevel, Item item, int itemLevel)
        {
            CompareWith(characterLevel, itemLevel, true);
        }

        private void CompareWithInstant(int characterLevel, int itemLevel)
        {
            var value = CharacterStats.GetStat(_stat, Character, CharacterBaseLevel, Item, ItemBaseLevel);
            var comparedValue = CharacterStats.GetStat(_stat, Character, characterLevel, Item, itemLevel);
            var delta = comparedValue - value;

            var deltaText = string.Empty;

            // Differences within 0.01 show nothing. For example, 0.005 is blank, 1.5 uses the
            // positive format, and -2 uses the negative format.
            if (delta > 0.01f)
                deltaText = string.Format(_positiveDeltaValueFormat, delta);
            else if (delta < -0.01f)
                deltaText = string.Format(_negativeDeltaValueFormat, delta);

            _deltaValueLabel.text = deltaText;

            // Stored after the label is written, so CompareWithCharacterLevel and
            // CompareWithItemLevel keep the other level on later calls.
            CharacterComparedLevel = characterLevel;
            ItemComparedLevel = itemLevel;
        }

        private void CompareWithAnimated(int characterLevel, int itemLevel)
        {
        }

        public void TransitionToComparedValues()
        {
            // Captured once. The tween getters return these locals and the setters only write
            // labels, so no field changes while counting.
            var currentBaseValue = BaseValue;
            var comparedValue = ComparedValue;
            var currentDeltaValue = DeltaValue;

            var baseValueTween = DOTween.To(() => currentBaseValue, (x) => {

                _baseValueLabel.text = string.Format(_valueFormat, x);
                
            }, comparedValue, _animationDuration).SetEase(_animationSpeed);

            // The delta counts down to zero while the base label counts up to the compared value.
            var deltaValueTween = DOTween.To(() => currentDeltaValue, (x) => {

                var deltaText = string.Empty;

                if (x > 0.01f)
                    deltaText = string.Format(_positiveDeltaValueFormat, x);
                else if (x < - 0.01f)
                    deltaText = string.Format(_negativeDeltaValueFormat, x);

                _deltaValueLabel.text = deltaText;

            }, 0f, _animationDuration).SetEase(_animationSpeed);

            // The optional sound callback sits at time 0 and the base tween follows it. The delta
            // tween and both shakes are inserted at 0, so all of them run together over
            // _animationDuration before the final callback.
            var sequence = DOTween.Sequence();

            if (!string.IsNullOrEmpty(_soundOnComfirmation))
            {
                sequence.AppendCallback(() =>
                {
                    _audioSystem.Play(_soundOnComfirmation, AudioSystem.ECategory.SFX);
                });
            }

            sequence.Append(baseValueTween);
            sequence.Insert(0f, deltaValueTween);

            // Shakes the scale along Y only, with vibrato 8 and randomness 0.
            sequence.Insert(0f, _baseValueLabel.transform.DOShakeScale(_animationDuration, Vector3.up, 8, 0f));
            sequence.Insert(0f, _deltaValueLabel.transform.DOShakeScale(_animationDuration, Vector3.up, 8, 0f));

            sequence.AppendCallback(() => {

                // A non-animated ShowBase at the compared levels makes them the new base and
                // resets the compared levels to match, which leaves the delta label empty.
                ShowBase(Character, CharacterComparedLevel, Item, ItemComparedLevel);

            });

            sequence.Play();
            
        }

        

    }
}
