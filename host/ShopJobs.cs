using DRARITEC.DormeNo.UI;
using DRARITEC.Market;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The ui bundle's purchase, settings, parental gate and rating windows, built with the objects
    /// and fields their code looks up or binds.
    /// </summary>
    internal static class ShopJobs
    {
        public static Object[] Windows()
        {
            return new Object[] { LoadingCircle(), BuyMeWindow(), ParentControlWindow(), RattingWindow() };
        }

        private static GameObject LoadingCircle()
        {
            return Make.Template<LoadingWindow>("LoadingCircle").gameObject;
        }

        /// <summary>
        /// One character's offer: its buy button and the buy-all button.
        /// </summary>
        internal static GameObject BuyMeWindow(string name = "BuyMeWindow")
        {
            return Make.Template(name, go =>
            {
                var window = go.AddComponent<BuyCharacter>();
                Make.Button("Close", go.transform, window, "Cancel");
                Make.Add<BuyCharacter>(go, ("_buyCharacter", Product("BuyCharacter", go)), ("_buyAll", Product("BuyAll", go)));
            });
        }

        private static BuyProduct Product(string name, GameObject window)
        {
            var go = Make.Ui(name, window.transform, false, 0);
            var product = go.AddComponent<BuyProduct>();
            return Make.Add<BuyProduct>(go, ("_buyButton", Make.Button("Buy", go.transform, product, "BuyMe").gameObject));
        }

        /// <summary>
        /// The question and three shapes, each named with its digit (the question names one).
        /// </summary>
        private static GameObject ParentControlWindow()
        {
            return Make.Template("ParentControlWindow", go =>
            {
                var shapes = new ButtonListener[3];
                for (var i = 0; i < shapes.Length; i++)
                {
                    var shape = Make.Ui("Shape" + i, go.transform, true, 100);
                    shape.transform.localPosition = new Vector3(-150 + 150 * i, 0, 0);
                    shape.AddComponent<Image>();
                    shapes[i] = shape.AddComponent<ButtonListener>();
                }
                Make.Add<ParentControlWindow>(go, ("_buttonShape", shapes));
            });
        }

        private static GameObject RattingWindow()
        {
            return Make.Template("RattingWindow", go =>
            {
                var window = go.AddComponent<RattingWindow>();
                Make.Add<RattingWindow>(go,
                    ("_okButton", Plain(Make.Button("Ok", go.transform, window, null))),
                    ("_neverButton", Plain(Make.Button("Never", go.transform, window, null))));
            });
        }

        /// <summary>
        /// The cross-promo shop: its loader, web view controller and event handler, opened by a
        /// button.
        /// </summary>
        public static void Market(Transform parent)
        {
            var go = Make.Ui("Market", parent, true, 0);
            go.AddComponent<LoadingMarket>();
            var market = go.AddComponent<MarketController>();
            go.AddComponent<MarketEventHandler>();
            go.AddComponent<MarketHelper>();
            Make.Button("ShopButton", parent, market, "ShowMarket");
        }

        /// <summary>
        /// Music and sound toggles, version text, restore, privacy policy, mail and close.
        /// </summary>
        public static GameObject SettingsWindow()
        {
            return Make.Template("SettingsWindow", go =>
            {
                var settings = go.AddComponent<SettingsWindow>();
                Make.Button("Close", go.transform, settings, "Close");
                Make.Button("Privacy", go.transform, settings, "ShowConfidentialPoliceButtonPressed");
                Make.Button("Mail", go.transform, settings, "MailTo");
                Make.Add<SettingsWindow>(go,
                    ("_versionText", Make.Ui("Version", go.transform, true, 0).AddComponent<Text>()),
                    ("_restoreButton", Make.Button("Restore", go.transform, settings, "Restore")),
                    ("_musicButton", Toggle("Music", go.transform, settings, "OnCheckSettingsMusic")),
                    ("_soundButton", Toggle("Sound", go.transform, settings, "OnCheckSettingsSound")));
            });
        }

        /// <summary>
        /// A button the window wires itself (no persistent call).
        /// </summary>
        internal static Button Plain(Button button)
        {
            Object.DestroyImmediate(button.GetComponent<OnClick>());
            return button;
        }

        /// <summary>
        /// A toggle whose value change calls target.method(), like the inspector's persistent call.
        /// </summary>
        private static Toggle Toggle(string name, Transform parent, Component target, string method)
        {
            var go = Plain(Make.Button(name, parent, target, method)).gameObject;
            Object.DestroyImmediate(go.GetComponent<Button>());
            var toggle = go.AddComponent<Toggle>();
            toggle.isOn = true;
            var onChange = go.AddComponent<OnToggle>();
            onChange.Target = target;
            onChange.Method = method;
            return toggle;
        }
    }

    /// <summary>
    /// The inspector's persistent call of a toggle: when the object wakes, a value change calls the
    /// named method of the target component.
    /// </summary>
    internal class OnToggle : MonoBehaviour
    {
        public Component Target;
        public string Method;

        public void Awake()
        {
            GetComponent<Toggle>().onValueChanged.AddListener(_ => Target.GetType().GetMethod(Method).Invoke(Target, null));
        }
    }
}
