/*
 * Base view that draws a clan: shield base, inner shield and color, insignia, name, description,
 * score, member count and country flag. Each UI reference is optional, and Show skips any that is
 * null, so prefabs and subclasses can use only some of them. Shield parts are looked up by visual
 * ids through IClan.GetVisualValue and turned into sprites by IconManager. RefreshCellView draws
 * the current Model again.
 */
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Utils.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Factions
{
    public class FactionView : View<IClan>
    {
        /// <summary>
        /// Keys passed to GetVisualValue to read the sprite names and the inner color of the clan's
        /// shield.
        /// </summary>
        public static readonly string ShieldVisualId = "ShieldBase";
        public static readonly string ShieldInsideVisualId = "ShieldInsideBase";
        public static readonly string ShieldInsigniaVisualid = "ShieldInsignia";
        public static readonly string ShieldColorVisualId = "ColorShield";

        [SerializeField]
        protected Image _baseImage;
        [SerializeField]
        protected Image _insideImage;
        [SerializeField]
        protected Image _iconImage;
        [SerializeField]
        protected Image _flagImage;
        [SerializeField]
        protected Text _nameText;
        [SerializeField]
        protected TextMeshProUGUI _descText;
        [SerializeField]
        protected TextMeshProUGUI _valueText;
        [SerializeField]
        protected TextMeshProUGUI _membersCountText;
        [SerializeField]
        protected TextMeshProUGUI _geographyText;

        [Inject]
        protected IconManager _iconManager;

        public void RefreshCellView()
        {
            Show(Model);
        }

        protected override void Show(IClan model)
        {
            // A null model leaves the view as it was.
            if (model is null)
            {
                return;
            }

            if (_baseImage != null)
            {
                _baseImage.sprite = _iconManager.Get(model.GetVisualValue(ShieldVisualId));
            }

            if (_insideImage != null)
            {
                string insideColor = model.GetVisualValue(ShieldColorVisualId);

                // If a '#' appears anywhere, the first character is dropped, so "#FF8800" becomes
                // "FF8800" before it is turned into a color.
                if (insideColor.Contains("#"))
                {
                    insideColor = insideColor.Substring(1, insideColor.Length - 1);
                }

                Sprite hasShield = _iconManager.Get(model.GetVisualValue(ShieldInsideVisualId));
                Color color = Tools.HexToRGB(insideColor);

                _insideImage.sprite = hasShield;
                _insideImage.color = color;

                // ShowBase also switches _baseImage, so both shield layers are hidden when the
                // inner sprite cannot be found.
                ShowBase(_insideImage.sprite != null);
            }

            if (_iconImage != null)
            {
                _iconImage.sprite = _iconManager.Get(model.GetVisualValue(ShieldInsigniaVisualid));
                // The insignia is hidden when its sprite lookup returns null.
                ShowInsignia(_iconImage.sprite != null);
            }

            if (_nameText != null)
            {
                _nameText.text = model.Name;
            }

            if (_descText != null)
            {
                _descText.text = model.Description;
            }

            if (_valueText != null)
            {
                _valueText.text = model.Score.ToString();
            }

            if (_membersCountText != null)
            {
                // Members is counted by iterating it, giving text such as "12/30".
                int membersCount = 0;

                foreach (IClanMember member in model.Members)
                {
                    membersCount++;
                }

                _membersCountText.text = membersCount + "/" + model.MaxMembers;
            }

            string countryCode = model.CountryCode;
            if (_flagImage != null)
            {
                Sprite sprite = _iconManager.Get(countryCode);

                // An unknown country code falls back to the "GLOBAL" icon and the displayed code
                // "WW". The geography text is set only when a flag image exists.
                if (sprite == null)
                {
                    sprite = _iconManager.Get("GLOBAL");
                    countryCode = "WW";
                }

                _flagImage.sprite = sprite;

                if (_geographyText != null)
                {
                    _geographyText.text = countryCode;
                }
            }
        }

        public void ShowBase(bool value)
        {
            _baseImage.gameObject.SetActive(value);
            _insideImage.gameObject.SetActive(value);
        }

        public void ShowInsignia(bool value)
        {
            _iconImage.gameObject.SetActive(value);
        }
    }
}
