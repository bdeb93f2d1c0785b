using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using DRARITEC.UserInput;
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
            EngineHost.RegisterAssetBundle("ui.unity3d",
                GameplayInterface(),
                Window<Alert>("Alert"),
                Make.Template("LoadingCircle"));
            EngineHost.RegisterAssetBundle("loc_glade_questsui.unity3d", Content("GladeQuest1"));
            EngineHost.RegisterAssetBundle("fx_graphics.unity3d", System.Enum.GetNames(typeof(FxLocationNames)).Select(name => (Object)Make.Template(name)).ToArray());
        }

        private static GameObject GameplayInterface()
        {
            return Make.Template("GameplayInterface", go =>
            {
                go.AddComponent<Animator>();
                Make.Ui("TouchGameInput", go.transform).AddComponent<Image>().gameObject.AddComponent<TouchGameInput>();
                var npcButton = Make.Ui("NpcButton", go.transform).AddComponent<Button>();
                Make.Add<NpcWindow>(Make.Ui("NpcWindow", go.transform));
                var offer = Make.Ui("DiscountOffer", go.transform);
                Make.Ui("Button", offer.transform).AddComponent<Button>();
                Make.Ui("Timer", offer.transform).AddComponent<Text>();
                Make.Add<GameplayInterface>(go,
                    ("_npcBriefingIconImage", Make.Ui("NpcIcon", npcButton.transform).AddComponent<Image>()),
                    ("DiscountOfferGo", offer));
            });
        }

        private static GameObject Window<T>(string name) where T : Window
        {
            return Make.Template<T>(name).gameObject;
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
