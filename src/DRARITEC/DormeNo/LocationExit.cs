/*
 * Exit relocates the player to the configured location and portal only when every condition holds:
 * a test zone exit is assigned, no character switch is in progress, an active character exists,
 * and the zone's GamePass is true. When the fader next hides, a banner may be shown.
 */
using System.Linq;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using DRARITEC.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Model;
using DRARITEC.DormeNo.Model;
using DRARITEC.Banner;

namespace DRARITEC.DormeNo
{
    public class LocationExit : SceneObject
    {
        [SerializeField]
        private Locations _targetLocation;
        [SerializeField]
        private Portals _targetPortal;
        [SerializeField]
        private TestZoneExit _testZoneExit;

        [Dependency]
        public BaseUiController BaseUiController { get; set; }

        [Dependency]
        public RelocationController RelocationController { get; set; }

        [Dependency]
        public LocationView LocationView { get; set; }

        [Dependency]
        public GameModel GameModel { get; set; }

        [Dependency]
        public BannerManager BannerManager { get; set; }

        public void Exit()
        {
            var activeCharacter = GameModel.GameState.Characters.FirstOrDefault(x => x.IsActive);
            if (_testZoneExit != null && !LocationView.IsStartChangingCharacter && activeCharacter != null && _testZoneExit.GamePass)
            {
                // The hook is attached before relocation starts, so it can catch a fader hide
                // raised during the move. The handler removes itself, so each exit leads to one
                // banner check.
                BaseUiController.FaderHided += OnFaderHided;
                GoToLocation();
            }
        }

        private void OnFaderHided()
        {
            if (BaseUiController.CanShowAds)
            {
                BannerManager.ShowBannerIfPossible();
            }
            BaseUiController.FaderHided -= OnFaderHided;
        }

        /// <summary>
        /// Callable on its own, but it reads the character type from _testZoneExit, so that field
        /// must be assigned.
        /// </summary>
        public void GoToLocation()
        {
            RelocationController.GoToLocation(
                _targetLocation,
                _targetPortal,
                _testZoneExit.CharacterType
            );
        }
    }
}
