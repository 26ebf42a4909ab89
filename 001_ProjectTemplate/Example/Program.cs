/*
 * Builds a small scene holding a scene context with ExampleInstaller and a canvas with
 * ExampleUIController. It then shows four screen prefabs through the controller, one per
 * transition type, each taken from a different source. Show runs frames until the controller's
 * completion hook sets TransitionEnded, so each transition finishes before the next starts. After
 * each transition it lists the screens still under the canvas, while ExampleScreen logs each
 * Will/Did call with its frame. Finally it resolves the view-model factory the installer bound,
 * creates a PlayerViewModel, and sets Score to show the PropertyChanged notification.
 */
using System;
using System.Linq;
using ProjectTemplate;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace TemplateExample
{
    /// <summary>
    /// The template's example: a screen controller under a canvas shows screens from a prefab, a Resources path and
    /// Addressables with the four transition types; then an installer's view-model factory makes a view model.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The scene, as a scene file holds it: built inactive with every field set, then activated.
            var scene = new GameObject("Scene");
            scene.SetActive(false);
            GameObject context = Child(scene, "SceneContext");
            var installer = context.AddComponent<ExampleInstaller>();
            var sceneContext = context.AddComponent<SceneContext>();
            // The SceneContext installs only the installers in this list; without this entry the
            // factory resolve in T3 would find no binding.
            sceneContext.Installers.Add(installer);
            GameObject canvas = Child(scene, "Canvas");
            var canvasRect = canvas.AddComponent<RectTransform>();
            // Show reads this canvas back through MainCanvas and lists its children after each
            // transition.
            var controller = canvas.AddComponent<ExampleUIController>().SetField("m_MainCanvas", canvasRect);
            scene.SetActive(true);

            // The screen assets: one prefab the caller holds, one under a Resources path, two by address.
            GameObject home = ScreenPrefab("HomeScreen", ScreenTransitionType.AppearOverPreviousScreen);
            // Settings is reached by Resources path, Shop and Credits by address, while home stays
            // a GameObject passed directly.
            Resources.Register("Screens/Settings", ScreenPrefab("SettingsScreen", ScreenTransitionType.AppearByCrossFading));
            Addressables.Register("Screens/Shop", ScreenPrefab("ShopScreen", ScreenTransitionType.AppearBySimultaneousCrossFading));
            Addressables.Register("Screens/Credits", ScreenPrefab("CreditsScreen", ScreenTransitionType.AppearByFadingOutPreviousScreen));

            Debug.Log("== T1/T2: screens");
            Show(controller, "ActiveScreen(prefab)", () => controller.ActiveScreen(home));
            Show(controller, "ActiveScreen(\"Screens/Settings\")", () => controller.ActiveScreen("Screens/Settings"));
            // LoadScreen only loads, and the activation happens in the subscriber once the prefab
            // is emitted.
            Show(controller, "LoadScreen(\"Screens/Shop\")", () => controller.LoadScreen("Screens/Shop").Subscribe(prefab => controller.ActiveScreen(prefab)));
            Show(controller, "LoadScreen(\"Screens/Credits\")", () => controller.LoadScreen("Screens/Credits").Subscribe(prefab => controller.ActiveScreen(prefab)));
            // Returning to home ends on AppearOverPreviousScreen, so the listing shows what
            // remains after a transition back to a screen shown before.
            Show(controller, "ActiveScreen(prefab)", () => controller.ActiveScreen(home));
            Debug.Log("-- LoadScreen(\"Screens/Missing\")");
            // Whatever LoadScreen emits for an unknown address is printed as its name or "null";
            // no screen is activated, so this is not run through Show.
            controller.LoadScreen("Screens/Missing").Subscribe(prefab => Debug.Log($"   LoadScreen gave: {(prefab == null ? "null" : prefab.name)}"));

            Debug.Log("== T3: view model factory");
            // The requested type must equal the third type argument of BindFactory in
            // ExampleInstaller, or the resolve fails.
            var factory = sceneContext.Container.Resolve<BaseTemplateViewModel<PlayerModel>.Factory<PlayerViewModel>>();
            PlayerViewModel viewModel = factory.Create(new PlayerModel { Name = "Player 1" });
            Debug.Log($"   Created {viewModel.GetType().Name} around {viewModel.model.Name}, Score = {viewModel.Score}");
            // The handler is attached after creation, so only the assignment below is reported:
            // "PropertyChanged: Score = 10".
            viewModel.PropertyChanged += (sender, e) => Debug.Log($"   PropertyChanged: {e.PropertyName} = {((PlayerViewModel)sender).Score}");
            viewModel.Score = 10;

            Engine.Shutdown();
        }

        /// <summary>Starts a transition, runs frames until it ends, then prints the screens left under the canvas.</summary>
        private static void Show(ExampleUIController controller, string source, Action activate)
        {
            // Reset before activating; a true left from the previous transition would end the wait
            // loop at once.
            controller.TransitionEnded = false;
            activate();
            Debug.Log($"-- {source}: {controller.CurrentScreen.name}, {controller.CurrentScreen.ScreenTransitionType}");
            // Each engine frame advances the fades, so an animated transition takes several passes
            // of this loop.
            while (!controller.TransitionEnded)
                Engine.RunFrame();
            Transform canvas = controller.MainCanvas;
            // Children are listed in index order, which shows whether the previous screen is still
            // present after the transition.
            var screens = Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i).name);
            Debug.Log($"   Under the canvas: {string.Join(", ", screens)}");
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            // Passing false keeps the child's local transform as created instead of adjusting it
            // to keep world position.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static GameObject ScreenPrefab(string name, ScreenTransitionType transition)
        {
            // The CanvasGroup is what BaseScreenViewModel fades, and m_ScreenTransitionType
            // decides how the controller orders this screen against the previous one.
            GameObject prefab = GameObject.CreatePrefab(name);
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<CanvasGroup>();
            prefab.AddComponent<ExampleScreen>().SetField("m_ScreenTransitionType", transition);
            return prefab;
        }
    }

    /// <summary>The minimal controller; it only notes when a transition has ended.</summary>
    public class ExampleUIController : BaseUIController
    {
        public bool TransitionEnded { get; set; }

        protected override void OnSequenceCompleted()
        {
            // The base completion work runs first, so Show's loop only stops after it.
            base.OnSequenceCompleted();
            TransitionEnded = true;
        }
    }

    /// <summary>A screen that prints each transition call it receives.</summary>
    public class ExampleScreen : BaseScreenViewModel
    {
        public override void OnWillAppear(bool animated) => Print("OnWillAppear", animated);
        public override void OnDidAppear(bool animated) => Print("OnDidAppear", animated);
        public override void OnWillDesappear(bool animated) => Print("OnWillDesappear", animated);
        public override void OnDidDisappear(bool animated) => Print("OnDidDisappear", animated);

        private void Print(string call, bool animated)
        {
            // The frame number shows how far apart each Will and Did call land, such as the frames
            // an animated fade takes.
            Debug.Log($"   frame {Time.frameCount}: {name}.{call}(animated: {animated})");
        }
    }

    public class PlayerModel
    {
        public string Name;
        public int Score;
    }

    /// <summary>A template view model with one bound property.</summary>
    public class PlayerViewModel : BaseTemplateViewModel<PlayerModel>
    {
        public PlayerViewModel(PlayerModel model) : base(model)
        {
        }

        /// <summary>
        /// Score has no storage of its own; it reads and writes the wrapped model.
        /// </summary>
        public int Score
        {
            get { return model.Score; }
            set
            {
                model.Score = value;
                OnPropertyChanged(nameof(Score));
            }
        }
    }

    /// <summary>Binds the player view model's factory.</summary>
    public class ExampleInstaller : BaseInstaller
    {
        public override void InstallBindings()
        {
            base.InstallBindings();
            // The factory builds a PlayerViewModel from a PlayerModel argument through its
            // constructor.
            Container.BindFactory<PlayerModel, PlayerViewModel, BaseTemplateViewModel<PlayerModel>.Factory<PlayerViewModel>>();
        }
    }
}
