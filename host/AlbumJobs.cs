using System.Linq;
using DRARITEC.Album;
using DRARITEC.Animation;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Location;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The sticker packs' sources and windows: a location's secret chest, the reward window and its
    /// four contents, the album scene, interface and window (album.unity3d), the pack window and
    /// the sticker, built with the objects and fields their code looks up or binds.
    /// </summary>
    internal static class AlbumJobs
    {
        /// <summary>
        /// Page step of the album's scroll: a page is 1400 wide with 100 between pages, the
        /// distance SnapScroll shifts its content by when it moves a page from one end to the other.
        /// </summary>
        public const float PageStep = 1500;

        public static void Register()
        {
            EngineHost.RegisterScene("AlbumScene", () => { });
            EngineHost.RegisterAssetBundle("album.unity3d", AlbumWindow());
        }

        public static Object[] Windows()
        {
            return new Object[]
            {
                Make.Template<RewardWindow>("RewardWindow").gameObject,
                RewardContent("RewardContent"), RewardContent("CollectRewardContent"),
                RewardContent("MultiRewardContent"), RewardContent("AlbumBuyChestContent"),
                Make.Template<AlbumInterface>("AlbumInterface").gameObject,
                Make.Template("Sticker", Sticker),
                OpenChestWindow(),
                ChestOffer("ChestsOfferWindow"), ChestOffer("ChestsOfferWindowInfo"),
            };
        }

        /// <summary>
        /// The album: a scroll of a title page ("AlbumsPage") and six pages of 19 slots (S001..S114,
        /// the ids of AlbumSettings) in a container of the page, the sticker panel, the chest
        /// button, the progress and the prizes, and the prize view with its collect button.
        /// </summary>
        private static GameObject AlbumWindow()
        {
            return Make.Template("AlbumWindowNew_", go =>
            {
                ((RectTransform)go.transform).sizeDelta = Vector2.zero;
                Animated(go).behaviours.Add(ScriptableObject.CreateInstance<PrizeClips>());
                var window = go.AddComponent<AlbumWindow>();
                var scroll = Make.Ui("Pages", go.transform, true, 0).AddComponent<SnapScroll>();
                var content = Make.Ui("Content", scroll.transform, true, 0);
                content.AddComponent<Row>();
                scroll.content = (RectTransform)content.transform;
                var picture = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                for (var page = 0; page <= 6; page++)
                {
                    var slots = Make.Ui("Slots", Page(page == 0 ? "AlbumsPage" : "Page" + page, content.transform).transform, true, 0);
                    for (var slot = 0; page > 0 && slot < 19; slot++)
                    {
                        var slotGo = Make.Ui(string.Format("S{0:000}", (page - 1) * 19 + slot + 1), slots.transform, true, 150);
                        slotGo.transform.localPosition = new Vector3((slot % 5 - 2) * 250, 300 - slot / 5 * 200, 0);
                        var image = slotGo.AddComponent<Image>();
                        image.sprite = picture;
                        image.color = Color.gray;
                        slotGo.AddComponent<StickerSlotView>().Id = slotGo.name;
                    }
                }
                var panel = Make.Ui("StickersPanel", go.transform, true, 0);
                panel.transform.localPosition = new Vector3(-800, -400, 0);
                var chestPanel = Make.Ui("ChestPanel", go.transform, true, 0);
                Make.Button("ChestButton", chestPanel.transform, window, "OnChestButtonClicked");
                Make.Button("Close", go.transform, window, "Close");
                Make.Button("Details", go.transform, window, "OnProgressDetailsButtonClicked");
                var prize = Make.Ui("Prize", go.transform, false);
                Make.Button("Get", prize.transform, window, "OnKubaGetClick");
                var counter = Make.Ui("Counter", go.transform, true, 0);
                Make.Add<AlbumWindow>(go,
                    ("_counter", counter),
                    ("_counterText", Make.Ui("Count", counter.transform, true, 0).AddComponent<Text>()),
                    ("_stickersPanel", panel.transform),
                    ("_chestPanel", chestPanel.transform),
                    ("_premiumDecor", Grouped("PremiumDecor", go.transform)),
                    ("_progresDetails", Grouped("ProgressDetails", go.transform)),
                    ("_awardReady", Objects("AwardReady", prize.transform, 3)),
                    ("_charImage", Objects("CharImage", prize.transform, 3)),
                    ("_charIcon", Objects("CharIcon", prize.transform, 3)));
                var stack = Make.Ui("Stack", go.transform, true, 0);
                stack.AddComponent<Animator>();
                stack.AddComponent<BaseAnimationController>();
                Make.Add<AlbumProgressController>(go,
                    ("_additionalSliders", Enumerable.Range(0, 5).Select(i => Make.Ui("Slider" + i, go.transform, true, 0).AddComponent<Slider>()).ToArray()),
                    ("_stackAnimator", stack.GetComponent<Animator>()),
                    ("_stackPrizes", Enumerable.Range(0, 5).Select(i => Grouped("StackPrize" + i, stack.transform)).ToArray()),
                    ("_activePrizes", Objects("ActivePrize", go.transform, 5)),
                    ("_nonActivePrizes", Objects("NonActivePrize", go.transform, 5)));
            });
        }

        /// <summary>
        /// The chest offer that the album's chest button opens when no pack is left: it sells
        /// packs through the billing stand-in.
        /// </summary>
        private static GameObject ChestOffer(string name)
        {
            return Make.Template(name, go =>
            {
                var window = go.AddComponent<BuyChest>();
                Make.Button("Close", go.transform, window, "Close");
                var product = Make.Ui("BuyChest", go.transform, true, 0).AddComponent<BuyProduct>();
                Make.Add<BuyProduct>(product.gameObject, ("_buyButton", Make.Button("Buy", product.transform, product, "BuyMe").gameObject));
                Make.Add<BuyChest>(go, ("_buyProduct", product));
            });
        }

        private static PageView Page(string name, Transform content)
        {
            var page = Make.Ui(name, content, true, 0);
            ((RectTransform)page.transform).sizeDelta = new Vector2(PageStep - 100, 900);
            page.transform.localPosition = new Vector3(PageStep * (content.childCount - 1), 0, 0);
            page.AddComponent<Image>();
            page.AddComponent<LayoutElement>().minWidth = PageStep;
            return page.AddComponent<PageView>();
        }

        /// <summary>
        /// The window that opens a pack: its fader and three stickers to turn over.
        /// </summary>
        private static GameObject OpenChestWindow()
        {
            return Make.Template("OpenChestWindow", go =>
            {
                go.AddComponent<Animator>();
                Make.Ui("Fader", go.transform, false);
                for (var i = 1; i <= 3; i++)
                {
                    var sticker = Make.Ui("Sticker" + i, go.transform, true, 150);
                    sticker.transform.localPosition = new Vector3((i - 2) * 300, 0, 0);
                    Sticker(sticker);
                }
                Make.Add<OpenChestWindow>(go);
            });
        }

        /// <summary>
        /// A sticker whose flip ends in its border and open events; its pictures catch no pointer,
        /// so a sticker dragged over a slot leaves the slot under the pointer.
        /// </summary>
        private static void Sticker(GameObject go)
        {
            go.AddComponent<CanvasGroup>();
            Animated(go, ("Flip", "OnShowBorder", 0.2f), ("Flip", "OnEndOpen", 0.4f));
            Make.Add<StickerView>(go);
            foreach (var image in go.GetComponentsInChildren<Image>(true))
            {
                image.raycastTarget = false;
            }
        }

        private static GameObject Grouped(string name, Transform parent)
        {
            var go = Make.Ui(name, parent, true, 0);
            go.AddComponent<CanvasGroup>();
            return go;
        }

        private static GameObject[] Objects(string name, Transform parent, int count)
        {
            return Enumerable.Range(0, count).Select(i => Make.Ui(name + i, parent, false, 0)).ToArray();
        }

        /// <summary>
        /// A chest in the location that gives one premium pack when tapped, once.
        /// </summary>
        public static void SecretChest(float x)
        {
            var go = Locations.Prop("SecretChest", x);
            var chest = Make.Add<AddSecretChest>(go, ("_isOneTime", true), ("_chestId", "Glade"));
            Locations.Clicked(go, chest.AddChest, SceneInteractiveObjects.None);
        }

        /// <summary>
        /// A reward content whose closing animation reports its end.
        /// </summary>
        private static GameObject RewardContent(string name)
        {
            return Make.Template(name, go =>
            {
                Animated(go, ("close", "CompleteAnimation", 0.5f));
                go.AddComponent<RewardContentAnimationProxy>();
                go.AddComponent<RewardController>();
            });
        }

        /// <summary>
        /// An animator whose clips call their animation event (a method of the object) when the
        /// parameter that starts them has been on for the clip's length.
        /// </summary>
        public static Animator Animated(GameObject go, params (string parameter, string method, float length)[] clips)
        {
            var animator = go.AddComponent<Animator>();
            animator.defaultState = "Idle";
            foreach (var (parameter, method, length) in clips)
            {
                var clip = ScriptableObject.CreateInstance<Clip>();
                clip.Parameter = parameter;
                clip.Method = method;
                clip.Length = length;
                animator.behaviours.Add(clip);
            }
            return animator;
        }
    }

    /// <summary>
    /// A row layout: when enabled, it lays its children out left to right one page step apart, in
    /// sibling order.
    /// </summary>
    internal class Row : LayoutGroup
    {
        protected override void OnEnable()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).localPosition = new Vector3(AlbumJobs.PageStep * i, 0, 0);
            }
        }
    }

    /// <summary>
    /// The album window's prize clips: "kuba" shows the prize view, its collect button's "KubaGet"
    /// or "ChestGet" hides it; each trigger is used up, as by the animator's transition.
    /// </summary>
    internal class PrizeClips : StateMachineBehaviour
    {
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (var trigger in new[] { "KubaGet", "ChestGet", "kuba" })
            {
                if (animator.GetBool(trigger))
                {
                    animator.SetBool(trigger, false);
                    animator.transform.Find("Prize").gameObject.SetActive(trigger == "kuba");
                }
            }
        }
    }

    /// <summary>
    /// An animation clip with one event at its end: starts when its parameter turns on, calls the
    /// event once per start.
    /// </summary>
    internal class Clip : StateMachineBehaviour
    {
        public string Parameter;
        public string Method;
        public float Length;
        private float _time = -1;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool(Parameter))
            {
                _time = -1;
                return;
            }
            if (_time >= Length)
            {
                return;
            }
            _time = Mathf.Max(_time, 0) + Time.deltaTime;
            if (_time >= Length)
            {
                animator.gameObject.SendMessage(Method, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
