/*
 * Each test checks one rule directly, either through a running Game or by building a service
 * without the scene. The rules covered are mask and switch cooldowns, the block, the stick dead
 * zone, selection wrapping and locking, the navigation order and which device an input service
 * reads. Expected positions are worked out from frame counts at 60 frames per second, as in the
 * job tests.
 */
using System.Collections.Generic;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace MaskAttack.Tests
{
    /// <summary>The rules the game's jobs rest on: cooldowns, the block, the dead zone, selection, navigation, input.</summary>
    public class GameRulesTests
    {
        [Fact]
        public void AWornMaskActsOnlyAfterItsCooldown_ASwitchOnlyAfterTheSharedOne()
        {
            var game = new Game().FaceOff();
            // The l press 30 frames after the punch and the second j press 60 frames after it both
            // fall inside cooldowns. As a result, no second life is taken and the mask stays Red.
            game.Do("press Keyboard j", "wait 30", "press Keyboard l", "wait 30", "press Keyboard j", "wait 150");

            Assert.Equal(2, Game.Player(1).m_Life);
            Assert.Equal("Red", Game.Mask(Game.Player(0)));

            // By now the cooldown has passed, so this punch takes a life.
            game.Do("press Keyboard j", "wait 20");
            Assert.Equal(1, Game.Player(1).m_Life);
        }

        [Fact]
        public void APunchOnABlockingCharacterTakesNoLife_TheBlockEndsAfterTwoSeconds()
        {
            var game = new Game().FaceOff();
            // P1 presses buttonSouth, waits 40 frames and presses it again. P0's punch in the same
            // step then finds P1 blocking and takes no life.
            game.Do("press Gamepad buttonSouth", "wait 40", "press Gamepad buttonSouth", "press Keyboard j", "wait 20");

            Assert.Equal(3, Game.Player(1).m_Life);
            Assert.True(Game.Player(1).m_IsBlocking);

            // 140 frames after the block started it has ended, so the next punch takes a life.
            game.Do("wait 120", "press Keyboard j", "wait 20");
            Assert.False(Game.Player(1).m_IsBlocking);
            Assert.Equal(2, Game.Player(1).m_Life);
        }

        [Fact]
        public void StickInputInTheDeadZoneDoesNotMove_BeyondItMovesInProportion()
        {
            var game = new Game().StartMatch();
            // A stick held at 0.1 on x for 30 frames leaves P1 exactly at its spawn point, because
            // that input is inside the dead zone.
            game.Do("hold Gamepad leftStick 0.1 0", "wait 29");
            Assert.Equal(new Vector3(2, 0, 0), Game.Player(1).transform.position);

            game.Do("hold Gamepad leftStick 0 -0.5", "wait 29");
            // The full 0.5 counts, without rescaling: z = -30 × 0.5 × 3 / 60 = -0.75.
            Assert.Equal(-30 * 0.5f * 3f / 60f, Game.Player(1).transform.position.z, 3);
        }

        [Fact]
        public void SelectionWrapsAndClamps_LocksWhileReady_AndNeedsPlayersToBeAllReady()
        {
            var game = new Game().Do("plug keyboard", "press Keyboard enter");
            // Resolving the concrete type works only if the container binds it as its own contract
            // as well as through its interfaces, because Resolve matches contracts exactly.
            var selection = game.Service<PlayerSelectionService_MainImpl>();
            var players = game.Service<ILocalPlayerService>().Players;
            LocalPlayerInfo player = players[0];

            // From index 0, Previous wraps both the avatar and the colour to 3, and Next wraps
            // them back to 0.
            selection.PreviousAvatar(0);
            selection.PreviousColor(0);
            Assert.Equal((3, 3), (player.AvatarIndex, player.ColorIndex));
            selection.NextAvatar(0);
            selection.NextColor(0);
            Assert.Equal((0, 0), (player.AvatarIndex, player.ColorIndex));

            // An out-of-range index of 7 together with ready = true is what ResetSelection must
            // clamp to 3 and clear.
            player.AvatarIndex = 7;
            player.IsReady = true;
            selection.ResetSelection(0);
            Assert.Equal((3, false), (player.AvatarIndex, player.IsReady));

            // Once the player is ready, Next changes neither index.
            selection.ToggleReady(0);
            selection.NextAvatar(0);
            selection.NextColor(0);
            Assert.Equal((3, 0), (player.AvatarIndex, player.ColorIndex));
            Assert.True(selection.AreAllPlayersReady(players));
            // An empty player list does not count as all ready.
            Assert.False(selection.AreAllPlayersReady(new ReactiveCollection<LocalPlayerInfo>()));
        }

        [Fact]
        public void GoNextWalksTheStatesAndStaysAtGameOver_ReplayGoesBackInGame()
        {
            // Built directly, with no container or scene.
            INavigationService navigation = new NavigationService_MainImpl();
            var states = new List<NavigationState>();
            // The first entry, Intro, arrives when the subscription is made, before any GoNext
            // call.
            navigation.State.Subscribe(states.Add);

            for (int i = 0; i < 4; i++)
                navigation.GoNext();
            navigation.Replay();

            // Four GoNext calls give only three changes, because the fourth stays at GameOver.
            // Replay then adds InGame.
            Assert.Equal(new[] { NavigationState.Intro, NavigationState.PlayersSelection, NavigationState.InGame, NavigationState.GameOver, NavigationState.InGame }, states);
        }

        [Fact]
        public void AnInputServiceReadsOnlyItsDevice_EveryDeviceWithoutOne_AndNothingWhileDisabled()
        {
            // Runs without a Game, on a bare engine with two devices added by hand. SetDevice is
            // called before Initialize.
            Engine.Reset();
            var keyboard = InputSystem.AddDevice<Keyboard>();
            var gamepad = InputSystem.AddDevice<Gamepad>();
            var service = new InputService_MainImpl();
            IInputService input = service;
            input.SetDevice(gamepad);
            service.Initialize();
            int reds = 0;
            input.OnActionRed.Subscribe(_ => reds++);

            keyboard.Press("j");
            keyboard.Press("w");
            gamepad.Press("buttonEast");
            gamepad.SetStick("leftStick", new Vector2(0.6f, 0.8f));
            // The keyboard's j and w are ignored. Only the gamepad's buttonEast and its stick
            // count.
            Assert.Equal((1, new Vector2(0.6f, 0.8f)), (reds, input.Move.Value));

            input.SetDevice(null);
            gamepad.Release("buttonEast");
            keyboard.Release("j");
            keyboard.Press("j");
            // With no device set, the keyboard's j also counts, taking reds from 1 to 2.
            Assert.Equal(2, reds);

            input.SetEnabled(false);
            gamepad.Release("buttonEast");
            gamepad.Press("buttonEast");
            // While the service is disabled, the press is not counted, and Move reads zero even
            // though the stick was left at (0.6, 0.8).
            Assert.Equal((2, Vector2.zero), (reds, input.Move.Value));
        }
    }
}
