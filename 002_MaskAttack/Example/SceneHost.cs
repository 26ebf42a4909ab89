/*
 * Builds the MaskAttack scene in code under an inactive root, with the installer, event system,
 * canvas screens, gameplay manager, audio, bot spawner, a NavMesh wanderer and a PlayerVM. Helpers
 * build the screen and character prefabs. Activating the root last lets every Awake see its
 * serialized fields already set. RunFrames advances the engine and announces each new current
 * screen of the tab. Execute turns a typed line into device input, a [Binding] method call, a
 * frame wait or a state dump, and Show reads state through reflection over [Binding] properties
 * and scene lookups.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GLOBALENV;
using MaskAttack.Core;
using MaskAttack.Core.Installers;
using MaskAttack.Core.Manager;
using MaskAttack.Core.Model;
using MaskAttack.Core.MVVM;
using MaskAttack.Core.Spawner;
using MaskAttack.Core.UI;
using MaskAttack.Services;
using ProjectTemplate;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityWeld.Binding;
using Zenject;

namespace MaskAttack.Example
{
    /// <summary>
    /// The scene host: builds what the Unity scene and its prefabs hold, with their serialized fields set before any
    /// Awake, then runs frames and takes typed commands in place of the player's devices and clicks.
    /// </summary>
    public class SceneHost
    {
        public MainTabScreenVM Tab { get; }
        public SettingsPopUpVM Settings { get; }
        public AudioSource Music { get; }
        /// <summary>
        /// Goes false once the engine records a quit request; both Program's input loop and
        /// RunFrames stop on it.
        /// </summary>
        public bool Running => !Engine.QuitRequested;

        /// <summary>
        /// Compared by reference with the tab's current screen, so each change is announced once.
        /// </summary>
        private BaseScreenViewModel m_LastShownScreen;

        public SceneHost()
        {
            var scene = new GameObject("Scene");
            scene.SetActive(false);

            // The action asset is read from a Data folder beside the running binary; a missing
            // file throws here and construction stops.
            string actionsPath = Path.Combine(AppContext.BaseDirectory, "Data", "PlayerControls.inputactions");
            InputActionAsset actions = InputActionAsset.FromJson(File.ReadAllText(actionsPath));
            // Four avatars and four colours, indexed 0 to 3.
            var config = ScriptableObject.CreateInstance<PlayerSelectionConfig>()
                .SetField("m_AvatarPreviews", Enumerable.Range(0, 4).Select(i => new Sprite($"Avatar_{i}")).ToList())
                .SetField("m_PlayerColors", new[] { Color.red, Color.blue, Color.green, Color.yellow }.ToList());

            GameObject context = Child(scene, "SceneContext");
            var installer = context.AddComponent<MaskAttackInstaller>()
                .SetField("m_PlayerActionsTemplate", actions)
                .SetField("m_PlayerSelectionConfig", config);
            context.AddComponent<SceneContext>().Installers.Add(installer);

            GameObject eventSystem = Child(scene, "EventSystem");
            eventSystem.AddComponent<EventSystem>();
            var uiModule = eventSystem.AddComponent<InputSystemUIInputModule>();
            // The UI module gets a copy of the asset, separate from the template the installer
            // receives.
            uiModule.actionsAsset = UnityEngine.Object.Instantiate(actions);
            eventSystem.AddComponent<GlobalEventSystemNavigationGate>();
            eventSystem.AddComponent<UINavigationAuthorityView>().SetField("m_GlobalUiModule", uiModule);

            GameObject canvas = Child(scene, "Canvas");
            var canvasRect = canvas.AddComponent<RectTransform>();
            GameObject tab = Child(canvas, "MainTabScreen");
            // GameOverScreen needs only the base screen parts, while the other three prefabs are
            // built with their children.
            Tab = tab.AddComponent<MainTabScreenVM>()
                .SetField("m_MainRectTransform", tab.AddComponent<RectTransform>())
                .SetField("m_IntroScreen", IntroScreenPrefab())
                .SetField("m_SelectionPlayersScreen", SelectionScreenPrefab())
                .SetField("m_InGameScreen", InGameScreenPrefab())
                .SetField("m_GameOverScreen", ScreenPrefab<GameOverScreen>("GameOverScreen"));
            Settings = Child(canvas, "SettingsPopUp").AddComponent<SettingsPopUpVM>();

            GameObject gameplay = Child(scene, "GameplayManager");
            // Four spawn points two units from the origin, on either side along X and along Z.
            gameplay.AddComponent<GameplayManager>()
                .SetField("m_LocalPlayerPrefab", CharacterPrefab("LocalPlayer", behaviourCharacter.Player))
                .SpawnPositions = new[] { new Vector3(-2, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 0, -2), new Vector3(0, 0, 2) }.ToList();

            GameObject audio = Child(scene, "AudioManager");
            Music = audio.AddComponent<AudioSource>();
            audio.AddComponent<AudioManager>().SetField("m_MusicAudioSource", Music);

            // The bot prefab is built as DummyBot, so CharacterPrefab gives it a BotService
            // instead of a PlayerService.
            Child(scene, "BotSpawner").AddComponent<BotSpawner>()
                .SetField("objectToSpawn", CharacterPrefab("Bot", behaviourCharacter.DummyBot));

            GameObject wanderer = Child(scene, "NavMeshWanderer");
            wanderer.transform.position = new Vector3(-4, 0, 2);
            // The agent sits on the same object as BotVM, so the wanderer's transform is what Show
            // reports.
            wanderer.AddComponent<BotVM>().SetField("m_Agent", wanderer.AddComponent<NavMeshAgent>());

            GameObject player = Child(scene, "PlayerVM");
            player.AddComponent<CharacterController>();
            player.AddComponent<PlayerVM>();

            // Activation runs every deferred Awake in this hierarchy at once.
            scene.SetActive(true);
        }

        #region Scene and prefabs

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Each screen prefab has a CanvasGroup for the fades plus the screen view model T.
        /// </summary>
        private static GameObject ScreenPrefab<T>(string name) where T : BaseScreenViewModel
        {
            GameObject prefab = GameObject.CreatePrefab(name);
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<CanvasGroup>();
            prefab.AddComponent<T>();
            return prefab;
        }

        private static GameObject IntroScreenPrefab()
        {
            GameObject prefab = ScreenPrefab<IntroScreen>("IntroScreen");
            GameObject local = Child(prefab, "LocalButton");
            local.AddComponent<Button>();
            Child(prefab, "OnlineButton").AddComponent<Button>();
            // Only the local button is chosen as the first selection when the screen is enabled.
            prefab.AddComponent<UISelectFirstOnEnable>().SetField("m_FirstSelected", local);
            return prefab;
        }

        private static GameObject SelectionScreenPrefab()
        {
            // The selection screen receives the slot and rig components together with the Slots
            // and Rigs parents it places them under.
            GameObject slot = GameObject.CreatePrefab("PlayerSelectionUIElement");
            slot.AddComponent<RectTransform>();
            var slotVM = slot.AddComponent<PlayerSelectionUIElement>();
            foreach (string button in new[] { "ReadyButton", "LeftArrowButton", "RightArrowButton" })
                Child(slot, button).AddComponent<Button>();

            GameObject rig = GameObject.CreatePrefab("PlayerUINavigationRig");
            // Each rig has its own MultiplayerEventSystem and UI module, apart from the scene's
            // global EventSystem.
            var rigView = rig.AddComponent<PlayerUINavigationRigView>()
                .SetField("m_MultiplayerEventSystem", rig.AddComponent<MultiplayerEventSystem>())
                .SetField("m_UiModule", rig.AddComponent<InputSystemUIInputModule>());

            GameObject prefab = ScreenPrefab<SelectionPlayersScreen>("SelectionPlayersScreen");
            prefab.GetComponent<SelectionPlayersScreen>()
                .SetField("m_PlayerSlotsParent", Child(prefab, "Slots").transform)
                .SetField("m_PlayerSelectionPrefab", slotVM)
                .SetField("m_PlayerNavRigsParent", Child(prefab, "Rigs").transform)
                .SetField("m_PlayerNavRigPrefab", rigView);
            return prefab;
        }

        private static GameObject InGameScreenPrefab()
        {
            GameObject panel = GameObject.CreatePrefab("PlayerInGameUIElement");
            panel.AddComponent<RectTransform>();
            var panelVM = panel.AddComponent<PlayerInGameUIElement>();

            GameObject prefab = ScreenPrefab<InGameScreen>("InGameScreen");
            prefab.GetComponent<InGameScreen>()
                .SetField("m_PlayerUiParent", Child(prefab, "Panels").transform)
                .SetField("m_PlayerInGameUiPrefab", panelVM);
            return prefab;
        }

        /// <summary>
        /// A character: Character and its service on the root; the model with its Animator and the views the
        /// animator view model drives. Mask arrays follow GlobalENV.TypeMask's order.
        /// </summary>
        private static GameObject CharacterPrefab(string name, behaviourCharacter type)
        {
            GameObject prefab = GameObject.CreatePrefab(name);
            prefab.AddComponent<SphereCollider>();
            GameObject model = Child(prefab, "Model");

            // Show prints the animator's CurrentStateName, so these state names are the values a
            // character's anim= can show.
            var controller = new RuntimeAnimatorController { name = "CharacterController" }
                .AddState("Punch", 0.6f, (0.2f, "ActivePunch"), (0.4f, "DesactivePunch"))
                .AddState("Mask", 1.0f)
                .AddState("Blocking", 2.0f)
                .AddState("Teleport", 1.2f)
                .AddState("FallingBack", 1.0f);
            model.AddComponent<Animator>().runtimeAnimatorController = controller;

            // The mask children follow TypeMask's declaration order, so index i of both arrays
            // matches the enum value i.
            string[] masks = Enum.GetNames(typeof(GlobalENV.TypeMask));
            GameObject helmet = Child(model, "Helmet");
            helmet.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Helmet" };
            var maskAnimation = model.AddComponent<MaskAnimation>()
                .SetField("m_AnimatedMasks", masks.Select(m => Child(model, "AnimatedMask_" + m)).ToArray())
                .SetField("m_Masks", masks.Select(m => Child(model, "Mask_" + m)).ToArray())
                .SetField("m_Colors", new[] { Color.red, Color.green, Color.yellow, Color.gray })
                .SetField("m_MeshRendererHelmet", helmet.GetComponent<MeshRenderer>());
            maskAnimation.scaleFactor = 1f;

            var face = model.AddComponent<FaceAnimation>()
                .SetField("m_NormalFace", Child(model, "Face_Normal"))
                .SetField("m_FallingFace", Child(model, "Face_Falling"))
                .SetField("m_PlayerFaces", Enumerable.Range(0, 4).Select(i => Child(model, $"Face_Player{i}")).ToArray());

            GameObject smoke = Child(model, "Smoke");
            // The smoke's ParticleSystem goes to the teleport animation.
            var teleport = model.AddComponent<TeleportAnimation>().SetField("m_SmokeExplosion", smoke.AddComponent<ParticleSystem>());

            var animatorVM = model.AddComponent<CharacterAnimatorViewModel>()
                .SetField("m_PunchVM", model.AddComponent<PunchVM>())
                .SetField("m_FaceAnimation", face)
                .SetField("m_MaskAnimation", maskAnimation)
                .SetField("m_TeleportAnimation", teleport);
            // Each name sets a separate AudioSource field on the animator view model.
            foreach (string sound in new[] { "AudioEsquive", "AudioMagicMask", "AudioPunch", "AudioMortf" })
                animatorVM.SetField(sound, model.AddComponent<AudioSource>());

            prefab.AddComponent<Character>()
                .SetField("typeCharacter", type)
                .SetField("m_CharacterAnimatorViewModel", animatorVM);
            // Only Player characters get PlayerService; every other type gets BotService.
            if (type == behaviourCharacter.Player)
                prefab.AddComponent<PlayerService>();
            else
                prefab.AddComponent<BotService>();
            return prefab;
        }

        #endregion

        #region Frames and commands

        public void RunFrames(int count)
        {
            // Stops early once a quit is requested, even mid-count.
            for (int i = 0; i < count && Running; i++)
            {
                Engine.RunFrame();
                // A null screen does not replace the last one, so leaving a screen and coming back
                // to the same one is not announced again.
                if (Tab.CurrentScreen != m_LastShownScreen && Tab.CurrentScreen != null)
                {
                    m_LastShownScreen = Tab.CurrentScreen;
                    Console.WriteLine($"== Screen: {m_LastShownScreen.GetType().Name} ==");
                }
            }
            // Checked after the loop, so the quit is reported once per call.
            if (!Running)
                Console.WriteLine("Application.Quit: the run ends.");
        }

        /// <summary>Runs one typed command; all but show and wait are followed by one frame.</summary>
        public void Execute(string line)
        {
            // Repeated spaces are dropped, so "press  Keyboard   space" gives three words.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line or one starting with # does nothing and runs no frame.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;
            try
            {
                // The command word ignores case; control names are passed on as typed.
                switch (words[0].ToLowerInvariant())
                {
                    case "plug":
                        // Anything but gamepad adds a keyboard, so "plug mouse" plugs a Keyboard.
                        InputDevice device = words[1].ToLowerInvariant() == "gamepad"
                            ? InputSystem.AddDevice<Gamepad>()
                            : InputSystem.AddDevice<Keyboard>();
                        Console.WriteLine($"Plugged {device.name}");
                        break;
                    case "unplug":
                        InputSystem.RemoveDevice(Device(words[1]));
                        break;
                    case "press":
                        // Press and release happen before the frame that follows, so this is a
                        // tap, while hold leaves the control down.
                        Device(words[1]).Press(words[2]);
                        Device(words[1]).Release(words[2]);
                        break;
                    case "hold":
                        // Five words set a stick, as in "hold Gamepad leftStick 0 1"; fewer press
                        // a button.
                        if (words.Length > 4)
                            Device(words[1]).SetStick(words[2], new Vector2(float.Parse(words[3]), float.Parse(words[4])));
                        else
                            Device(words[1]).Press(words[2]);
                        break;
                    case "release":
                        // Only leftStick and dpad are reset to zero; any other name is released as
                        // a button.
                        if (words[2] == "leftStick" || words[2] == "dpad")
                            Device(words[1]).SetStick(words[2], Vector2.zero);
                        else
                            Device(words[1]).Release(words[2]);
                        break;
                    case "click":
                        // With three or more words the second names a player, so "click p1 Ready"
                        // calls Ready on slot P0; with two words the target is the current screen
                        // or the settings popup.
                        Click(words.Length > 2 ? Slot(words[1]) : ClickTarget(words[1]), words.Last());
                        break;
                    case "wait":
                        // "wait" alone runs one frame; returning here skips the extra frame at the
                        // end.
                        RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                        return;
                    case "show":
                        Show();
                        return;
                    default:
                        Console.WriteLine($"Unknown command: {line}");
                        return;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine($"Cannot run \"{line}\": {e.Message}");
                return;
            }
            // Every command that reaches this point is followed by exactly one frame.
            RunFrames(1);
        }

        /// <summary>
        /// Picks the first device whose name matches ignoring case, or throws with the plugged
        /// names listed.
        /// </summary>
        private static InputDevice Device(string name) =>
            InputSystem.devices.FirstOrDefault(d => d.name.Equals(name, StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException($"no device named {name} (plugged: {string.Join(", ", InputSystem.devices.Select(d => d.name))})");

        /// <summary>
        /// "p2" trims to 2, minus one, and looks for PlayerSelectionUIElement_P1; a non-number
        /// throws FormatException, which Execute catches.
        /// </summary>
        private static PlayerSelectionUIElement Slot(string player) =>
            UnityEngine.Object.FindObjectsOfType<PlayerSelectionUIElement>().FirstOrDefault(s => s.name == $"PlayerSelectionUIElement_P{int.Parse(player.TrimStart('p', 'P')) - 1}")
            ?? throw new ArgumentException($"no slot for {player}");

        /// <summary>
        /// The settings popup is chosen whenever the current screen is null or lacks the method,
        /// even if the popup lacks it too, in which case Click throws.
        /// </summary>
        private object ClickTarget(string method) =>
            Tab.CurrentScreen?.GetType().GetMethod(method) != null ? Tab.CurrentScreen : Settings;

        /// <summary>Calls a [Binding] method, as a UnityWeld event binding does on a button click.</summary>
        private static void Click(object viewModel, string method)
        {
            MethodInfo info = viewModel.GetType().GetMethod(method);
            // Only methods marked [Binding] can be invoked, matching what a button's event binding
            // could reach.
            if (info == null || !info.IsDefined(typeof(BindingAttribute)))
                throw new ArgumentException($"{viewModel.GetType().Name} has no [Binding] method {method}");
            info.Invoke(viewModel, null);
        }

        #endregion

        #region Show

        public void Show()
        {
            // The screen may be null, in which case Bindings prints nothing after the empty type
            // name.
            BaseScreenViewModel screen = Tab.CurrentScreen;
            Console.WriteLine($"Screen: {screen?.GetType().Name} {Bindings(screen)}");
            foreach (var slot in UnityEngine.Object.FindObjectsOfType<PlayerSelectionUIElement>())
                Console.WriteLine($"  Slot {slot.name}: {Bindings(slot)}");
            foreach (var panel in UnityEngine.Object.FindObjectsOfType<PlayerInGameUIElement>())
                Console.WriteLine($"  Panel {panel.name}: {Bindings(panel)}");
            foreach (var character in UnityEngine.Object.FindObjectsOfType<Character>())
            {
                // Child 0 is the Model object CharacterPrefab builds under each character.
                GameObject model = character.transform.GetChild(0).gameObject;
                // GetComponentsInChildren skips inactive objects by default, so the first active
                // Mask_ child names the shown mask, or none; AnimatedMask_ children don't match
                // the prefix.
                string mask = model.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name.StartsWith("Mask_"))?.name ?? "none";
                // The face may be absent, and then face= prints empty.
                string face = model.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name.StartsWith("Face_"))?.name;
                Console.WriteLine($"  {character.name} at {character.transform.position} mask={mask.Replace("Mask_", "")} " +
                                  $"lives={character.m_Life} blocking={character.m_IsBlocking} anim={model.GetComponent<Animator>().CurrentStateName} " +
                                  $"helmet={model.GetComponentInChildren<MeshRenderer>().material.color} face={face?.Replace("Face_", "")}");
            }
            var wanderer = UnityEngine.Object.FindObjectOfType<BotVM>();
            var playerVM = UnityEngine.Object.FindObjectOfType<PlayerVM>();
            Console.WriteLine($"  NavMesh wanderer at {wanderer.transform.position}, PlayerVM at {playerVM.transform.position} facing {playerVM.transform.forward}");
            // The first module found may be the global one or a rig's.
            var uiModule = UnityEngine.Object.FindObjectsOfType<InputSystemUIInputModule>().First();
            Console.WriteLine($"  Music: {(Music.isPlaying ? "playing" : "stopped")}; UI module: {uiModule.actionsAsset.name} " +
                              $"move {(uiModule.move.action.enabled ? "on" : "off")}; devices: {string.Join(", ", InputSystem.devices.Select(d => d.name))}");
            Console.WriteLine($"  Settings: {Bindings(Settings)}");
        }

        /// <summary>
        /// Lists each public [Binding] property as Name=value, comma-joined; a null view model
        /// gives an empty string.
        /// </summary>
        private static string Bindings(object viewModel) => viewModel == null ? "" : string.Join(", ",
            viewModel.GetType().GetProperties().Where(p => p.IsDefined(typeof(BindingAttribute))).Select(p => $"{p.Name}={p.GetValue(viewModel)}"));

        #endregion
    }
}
