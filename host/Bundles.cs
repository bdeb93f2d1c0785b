using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.UI.HUD;
using DRARITEC.UI;
using DRARITEC.UserInput;
using Sidema.CarouselPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The ui bundle (interfaces and windows) and each location's quest-UI bundle (briefing contents).
    /// </summary>
    internal static class Bundles
    {
        public static void Register()
        {
            EngineHost.RegisterAssetBundle("ui.unity3d", [
                GameplayInterface(),
                Make.Template("Alert", go => Make.Button("Close", go.transform, Make.Add<Alert>(go), "Close")),
                MapWindow(),
                ShopJobs.SettingsWindow(),
                SelectCharacterWindow(),
                .. ShopJobs.Windows(),
                .. AlbumJobs.Windows(),
                .. MinigameWindows.All(),
                .. LocationJobs.Windows()]);
            EngineHost.RegisterAssetBundle("loc_glade_questsui.unity3d", Content("GladeQuest1"));
            EngineHost.RegisterAssetBundle("fx_graphics.unity3d", System.Enum.GetNames(typeof(FxLocationNames)).Select(name => (Object)Make.Template(name)).ToArray());
        }

        private static GameObject GameplayInterface()
        {
            return Make.Template("GameplayInterface", go =>
            {
                go.AddComponent<Animator>();
                Make.Ui("TouchGameInput", go.transform).AddComponent<Image>().gameObject.AddComponent<TouchGameInput>();
                var gameplay = go.AddComponent<GameplayInterface>();
                var npcButton = Make.Button("NpcButton", go.transform, gameplay, "SwitchQuestDescriptionVisibility");
                Make.Button("MapButton", go.transform, gameplay, "ButtonMapClicked");
                Make.Button("SettingsButton", go.transform, gameplay, "ButtonSettingsClicked");
                Make.Button("CharacterButton", go.transform, gameplay, "SelectNewCaharcter");
                Make.Button("AlbumButton", go.transform, gameplay, "ButtonAlbumClicked");
                LocationJobs.BuildGameplay(go, gameplay);
                Make.Button("MinigamesButton", go.transform, gameplay, "ShowDebugMinigameWin");
                Make.Add<NpcWindow>(Make.Ui("NpcWindow", go.transform));
                ShopJobs.Market(go.transform);
                var offer = Make.Ui("DiscountOffer", go.transform, false);
                Make.Ui("Button", offer.transform).AddComponent<Button>();
                Make.Ui("Timer", offer.transform).AddComponent<Text>();
                Make.Add<GameplayInterface>(go,
                    ("_npcBriefingIconImage", Make.Ui("NpcIcon", npcButton.transform, true, 100).AddComponent<Image>()),
                    ("DiscountOfferGo", offer));
            });
        }

        private static GameObject MapWindow()
        {
            return Make.Template("MapWindow", go =>
            {
                var map = go.AddComponent<MapWindow>();
                Make.Button("Close", go.transform, map, "Close");
                Make.Button("Settings", go.transform, map, "GoToSettings");
                var locations = Host.Locations.Built.Select(location => new LocationInfo
                {
                    LocName = location,
                    LocTransform = (RectTransform)Make.Button(location.ToString(), go.transform, map, "GoToLocation", location.ToString()).gameObject.AddComponent<ButtonListener>().transform,
                }).ToArray();
                Make.Add<MapWindow>(go, ("_locationInfo", locations));
            });
        }

        private static GameObject SelectCharacterWindow()
        {
            return Make.Template("SelectCharacterWindowCarousel", go =>
            {
                var window = go.AddComponent<SelectCharacterWindow>();
                var carousel = Make.Ui("Carousel", go.transform).AddComponent<Carousel>();
                var characters = System.Enum.GetValues(typeof(CharacterType)).Cast<CharacterType>().Select(type =>
                {
                    var hud = Make.Ui(type.ToString(), carousel.transform).AddComponent<CharacterHUDInfo>();
                    hud.CharacterType = type;
                    // Its Awake binds the button to SelectCharacterClick itself.
                    ShopJobs.Plain(Make.Button("Select", hud.transform, hud, null));
                    return Make.Add<CharacterHUDInfo>(hud.gameObject);
                }).ToArray();
                // The sleep button holds the countdown; the code binds it to nothing.
                var sleep = ShopJobs.Plain(Make.Button("Sleep", go.transform, window, null)).gameObject;
                Make.Add<SelectCharacterWindow>(go,
                    ("_carousel", carousel),
                    ("_charactersInfo", characters),
                    ("_closeButton", Make.Button("Close", go.transform, window, "Close")),
                    ("_buyButton", Make.Button("Buy", go.transform, window, "BuyCharacter").gameObject),
                    ("_confimButton", Make.Button("Choose", go.transform, window, "ChooseCharacter").gameObject),
                    ("_collectButton", Make.Button("Collect", go.transform, window, "ChooseCharacter").gameObject),
                    ("_sleepButton", sleep),
                    ("_timer", Make.Child<Text>(sleep, "Timer")));
            });
        }

        private static GameObject Content(string name)
        {
            return Make.Template(name, go =>
            {
                go.AddComponent<Text>();
                go.AddComponent<QuestWindowContent>();
            });
        }
    }
}
