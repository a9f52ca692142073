/*
 * Small popup attached to an enemy widget that shows the enemy's Elo and an attack button. Show
 * parents it to the enemy pivot on the side away from the nearest screen edge and mirrors the
 * arrow to match. The button is enabled only when the main room level reaches the configured PvP
 * minimum. A click sends an analytics event, asks guests for a nickname first, and calls the
 * owner's click callback only while enabled. A touch that begins outside the popup hides it.
 */
using zaltanix;
using UnityEngine;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using zaltanix.corebase.user;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Game;
using Zaltanix.Zombies.Extensions;
using Zaltanix.Zombies.UI.Menus;
using zaltanix.ui;
using DoozyUI;
using TMPro;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class AttackEnemyWidget : Widget
    {
        public delegate void OnClicked(AttackEnemyWidget widget);

        #region REFERENCES

        [Inject] private GameStaticModel   _gameStaticModel = null;
        [Inject(Id = "localplayer")] private GameDynamicModel  _gameDynamicModel = null;
        [Inject] private BaseCampController _baseCampController = null;
        [Inject] private UserController    _userController = null;
        [Inject] private MenuProvider      _menuProvider = null;

        [Header("References")]
        public TextMeshProUGUI EloText;
        public Image    AttackButton;
        public Color           AttackButtonDisableColor;
        public Color           AttackButtonEnableColor;
        public GameObject      ArrowObject;
        public float           ArrowObjectXPos = 125f;
        
        [SerializeField] private DoozyUI.UIElement     _uiElement = null;

        [HideInInspector]
        public EnemyWidget     EnemyWidget;

        private RectTransform _rectTransform;
        private OnClicked     _clickCallback             = null;

        private ConfigurationStaticModel _configStaticModel = null;
        
        #endregion

        /// <summary>
        /// Gates the click callback; set only by EnableButton and DisableButton.
        /// </summary>
        private bool enable; 
        private NicknameMenu _nicknameMenu;
        [Inject] private IAnalyticsProvider _analytics;

        /// <summary>
        /// Inicializacion de la clase
        /// </summary>

        protected override void InitializeWidget()
        {
            // Starts hidden and disabled. The nickname menu arrives through a callback, so
            // _nicknameMenu stays null until GetMenu delivers it. It is initialized if needed and
            // hidden at once.
            enable = false;
            _configStaticModel = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
            _rectTransform = GetComponent<RectTransform>();
            HideElement(true);
            
            _menuProvider.GetMenu<NicknameMenu>("UI_Nickname_Popup", menu =>
                                                                     {
                                                                         _nicknameMenu = menu;
                                                                         if (!_nicknameMenu.IsInitialized)
                                                                         {
                                                                             _nicknameMenu.Initialize();
                                                                         }
                                                                         
                                                                         _nicknameMenu.Hide(false);
                                                                     });
        }

        protected override void CleanWidget()
        {
            
        }

        /// <summary>
        /// Does nothing while EnemyWidget is unset. It hides instantly first so the reposition is
        /// not seen, then animates back in.
        /// </summary>
        public void Show()
        {
            if (EnemyWidget != null)
            {
                HideElement(true);
                Vector3 viewportPoint = ui.uiCamera.WorldToViewportPoint(EnemyWidget.transform.position);

                Vector3 tempPos   = ArrowObject.transform.localPosition;
                Vector3 tempRot   = ArrowObject.transform.localEulerAngles;
                // An enemy on the left half of the viewport gets the popup on its right pivot,
                // with the arrow at x = -125 and y rotation 0. On the right half it gets the left
                // pivot, with the arrow at x = 125 and y rotation -180, so the arrow mirrors
                // toward the enemy.
                if (viewportPoint.x < 0.5f)
                {                    
                    _rectTransform.SetParent(EnemyWidget.AttackWidgetPivotRight);
                    tempPos.x       = -1f * ArrowObjectXPos;
                    tempRot.y       = 0f;
                }
                else
                {
                    _rectTransform.SetParent(EnemyWidget.AttackWidgetPivotLeft);
                    tempPos.x       = ArrowObjectXPos;
                    tempRot.y       = -180f;
                }
                ArrowObject.transform.localPosition    = tempPos;
                ArrowObject.transform.localEulerAngles = tempRot;
                
                ShowElement(false);
                EloText.text = EnemyWidget.enemy.Elo.ToString();

                // Example: pvp_min_level 5 with a main room at level 3 disables the button; level
                // 5 or higher enables it.
                if (_configStaticModel.pvp_min_level > _baseCampController.GetMainRoomLevel(_baseCampController.View.Model))
                {
                    DisableButton();
                }
                else
                {
                    EnableButton();
                }
            }
        }

        public void ShowElement(bool instantAction)
        {
            _uiElement.Show(instantAction);
        }

        public void HideElement(bool instantAction)
        {
             _uiElement.Hide(instantAction);
        }

        /// <summary>
        /// Touch only, and only the first touch at the moment it begins. Mouse clicks never close
        /// the popup here.
        /// </summary>
        private void Update()
        {
            if (!IsInitialized) return;

            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];

                if (touch.phase == TouchPhase.Began)
                {
                    if(!RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, touch.position, ui.uiCamera))
                    {
                        HideElement(false);
                    }
                }
            }
        }

        public void SetClickCallBack(OnClicked clickCallback)
        {
            _clickCallback = clickCallback;
        }

        /// <summary>
        /// The attack analytic is sent on every click, before the guest and enable checks. A guest
        /// first goes through the nickname menu. Its success handler checks enable again at that
        /// moment, so disabling the button in between stops the callback.
        /// </summary>
        public void OnAttackButtonClicked()
        {
            ConfigurationStaticModel configurationStaticModel =
                _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;

            int minLevel = configurationStaticModel.pvp_min_level;
            int userLevel = _gameDynamicModel.GetMainCharacter().level;
            
            SendPvPAttackAnalytic();
            
            if (_userController.GetNick() == "guest")
            {
                _nicknameMenu.OnSuccess = () =>
                                          {
                                              if(_clickCallback != null && enable) _clickCallback.Invoke(this);
                                          };

                _nicknameMenu.Show(false);
            }
            else
            {
                if (_clickCallback != null && enable)
                    _clickCallback.Invoke(this);
            }
        }

        /// <summary>
        /// The colour swap is the only visual change; the Image itself stays clickable and relies
        /// on enable to ignore clicks.
        /// </summary>
        public void EnableButton()
        {
            enable = true;
            AttackButton.color = AttackButtonEnableColor;
        }

        public void DisableButton()
        {
            enable = false;
            AttackButton.color = AttackButtonDisableColor;
        }
        
        /// <summary>
        /// Sends a design event tagged PvP carrying the main character's level as text under
        /// user_level.
        /// </summary>
        public void SendPvPAttackAnalytic()
        {
            Dictionary<string, string> analyticsParameters = new Dictionary<string, string>();
            List<string> tags = new List<string>();

            int userLevel = _gameDynamicModel.GetMainCharacter().level;
                
            analyticsParameters.Add("user_level", userLevel.ToString());
                
            tags.Add("PvP");
                
            DesignEvent designEvent = new DesignEvent("PVP_ATTACK", analyticsParameters, tags);

            _analytics.SendEvent(designEvent);
        }
        
        /// <summary>
        /// Same event shape as the attack analytic, sent under the name PVP_ATTACK_FAILED.
        /// </summary>
        public void SendPvPAttackFailedAnalytic()
        {
            Dictionary<string, string> analyticsParameters = new Dictionary<string, string>();
            List<string> tags = new List<string>();

            int userLevel = _gameDynamicModel.GetMainCharacter().level;
                
            analyticsParameters.Add("user_level", userLevel.ToString());
                
            tags.Add("PvP");
                
            DesignEvent designEvent = new DesignEvent("PVP_ATTACK_FAILED", analyticsParameters, tags);

            _analytics.SendEvent(designEvent);
        }
    }
}
