/*
 * Every test builds a fresh Game, which resets the shared Engine, points PlayerPrefs at a new
 * temporary file and runs two frames, and then drives the scene host with text commands such as
 * "plug", "press", "hold", "click" and "wait N". The checks read the current screen, services
 * resolved from the SceneContext container, and scene objects found by name. Game.StartMatch and
 * Game.FaceOff bring a test to a known point in play, so the frame counts that follow are measured
 * from there. Every Game resets the one shared Engine, and the Game file turns off parallel test
 * runs for the whole assembly.
 */
using System.Collections.Generic;
using System.Linq;
using MaskAttack.Core;
using MaskAttack.Core.Model;
using MaskAttack.Core.MVVM;
using MaskAttack.Core.Services;
using MaskAttack.Core.UI;
using MaskAttack.Services;
using ProjectTemplate;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using Xunit;

namespace MaskAttack.Tests
{
    /// <summary>One test a game job (shared/JOBS.md), run from the scene host as a player runs it.</summary>
    public class GameJobsTests
    {
        [Fact]
        public void J1_StartsOnIntro_EachStateShowsItsScreenAndDestroysTheOld_EscapeQuits()
        {
            var game = new Game();
            // The Game constructor has already run two frames, so the intro is the current screen
            // and this reference points at it.
            BaseScreenViewModel intro = game.Host.Tab.CurrentScreen;
            Assert.Equal("IntroScreen", game.Screen);

            // Sets the state on the service directly instead of pressing a menu button, then waits
            // 30 frames before checking the new screen.
            game.Service<INavigationService>().SetState(NavigationState.GameOver);
            game.Do("wait 30");

            Assert.Equal("GameOverScreen", game.Screen);
            // This uses Unity's overloaded ==, which reports a destroyed object as null even
            // though this C# reference still exists, so it passes only if the intro screen was
            // destroyed.
            Assert.True(intro == null);
            // The predicate leaves out the tab itself in case it is among the results, so exactly
            // one screen must remain under it.
            Assert.Single(game.Host.Tab.GetComponentsInChildren<BaseScreenViewModel>(), s => s != game.Host.Tab);
            Assert.Equal(1f, game.Host.Tab.CurrentScreen.GetComponent<CanvasGroup>().alpha);

            // A keyboard has to be plugged in before its escape key can be pressed, and that press
            // must stop the host from running.
            game.Do("plug keyboard", "press Keyboard escape");
            Assert.False(game.Host.Running);
        }

        [Fact]
        public void J2_IntroSelectsItsFirstButton_OnlineGoesToPlayerSelection()
        {
            var game = new Game();
            // Right after start-up, with no input at all, the intro must already have LocalButton
            // selected in the EventSystem.
            Assert.Equal("LocalButton", EventSystem.current.currentSelectedGameObject.name);

            game.Do("click OnOnlineButtonEvent", "wait 30");

            Assert.Equal("SelectionPlayersScreen", game.Screen);
        }

        [Fact]
        public void J3_APressingDeviceJoinsWithItsOwnAssetColourAndAvatars_UnpluggingRemovesIt()
        {
            var game = new Game();
            // This is a live collection, so the checks after the unplug below see its updated
            // contents.
            var players = game.Service<ILocalPlayerService>().Players;
            var reset = new List<int>();
            // Records each PlayerId that OnPlayerSelectionChanged publishes. The expected [0, 1]
            // means one selection reset for each join, in join order.
            game.Service<IPlayerSelectionService>().OnPlayerSelectionChanged.Subscribe(p => reset.Add(p.PlayerId));

            game.Do("plug keyboard", "plug gamepad", "press Keyboard enter", "press Gamepad buttonSouth");

            // The keyboard presses first, so it gets id 0 and the gamepad gets id 1.
            Assert.Equal(new[] { 0, 1 }, players.Select(p => p.PlayerId));
            Assert.Equal(new[] { "PlayerControls_P0", "PlayerControls_P1" }, players.Select(p => p.Actions.name));
            // The UI maps are different objects, so each player has its own action asset and not a
            // shared one.
            Assert.NotSame(players[0].Actions.FindActionMap("UI"), players[1].Actions.FindActionMap("UI"));
            Assert.Equal(new[] { Color.red, Color.blue }, players.Select(p => p.PlayerColor));
            // A new player's next avatar is Avatar_1, which is consistent with every player
            // starting on Avatar_0.
            Assert.Equal("Avatar_1", players[0].NextAvatar().name);
            Assert.Equal(new[] { 0, 1 }, reset);

            // Only one frame passes after the unplug. The gamepad player keeps id 1 with no
            // renumbering, and LocalPlayer_P0 can no longer be found.
            game.Do("unplug Keyboard", "wait 1");

            Assert.Equal(1, players.Single().PlayerId);
            Assert.True(Game.Player(0) == null);
        }

        [Fact]
        public void J4_SelectionGivesEachPlayerASlotAndRig_ArrowsReadyAndAllReadyStartTheMatch()
        {
            var game = new Game();
            var uiModule = Game.Find<InputSystemUIInputModule>("EventSystem");
            // Selection is entered through the Local button before anyone joins.
            game.Do("click OnLocalButtonEvent", "plug keyboard", "plug gamepad", "press Keyboard enter", "press Gamepad buttonSouth");
            // The shared UI module's move action stays off while each player navigates with their
            // own rig.
            Assert.False(uiModule.move.action.enabled);

            var slot = Game.Find<PlayerSelectionUIElement>("PlayerSelectionUIElement_P0");
            var rig = Game.Find<MultiplayerEventSystem>("PlayerUINavigationRig_P0");
            var player0 = game.Service<ILocalPlayerService>().Players[0];
            // Display names count from one, so id 0 is shown as "Player 1".
            Assert.Equal("Player 1", slot.NamePlayer);
            Assert.Same(slot.gameObject, rig.playerRoot);
            Assert.Equal("ReadyButton", rig.currentSelectedGameObject.name);
            // The player's UI map is limited to that player's primary device, so other devices
            // cannot move this player's slot.
            Assert.Equal(new InputDevice[] { player0.PrimaryDevice }, player0.Actions.FindActionMap("UI").devices);

            // "click p1" acts on the slot of player id 0. A left arrow from Avatar_0 wraps round
            // to Avatar_3, the last of four avatars.
            game.Do("click p1 OnLeftArrowEventButton");
            Assert.Equal("Avatar_3", slot.CurrentAvatar.name);
            // The right arrow wraps 3 back to 0. Two ready clicks toggle ready on and then off
            // again.
            game.Do("click p1 OnRighttArrowEventButton", "click p1 OnReadyEventButton", "click p1 OnReadyEventButton");
            Assert.Equal("Avatar_0", slot.CurrentAvatar.name);
            Assert.False(slot.IsReadyProperty);

            // The match starts only once both players are ready.
            game.Do("click p1 OnReadyEventButton", "click p2 OnReadyEventButton", "wait 30");

            Assert.Equal("InGameScreen", game.Screen);
            // Once play starts, the UI module takes the first player's action asset and its move
            // action is switched back on.
            Assert.Same(player0.Actions, uiModule.actionsAsset);
            Assert.True(uiModule.move.action.enabled);
        }

        [Fact]
        public void J5_MatchStartsWithCharactersPanelsMusicAndBots()
        {
            var game = new Game();
            // Before the match starts, no music plays and no BotService exists in the scene.
            Assert.False(game.Host.Music.isPlaying);
            Assert.Empty(Object.FindObjectsOfType<BotService>());

            game.StartMatch();
            // Checked with no frames run after StartMatch: every bot's forward vector has a y of 0
            // to three decimal places, so the bots spawn facing level.
            Assert.All(Object.FindObjectsOfType<BotService>(), b => Assert.Equal(0f, b.transform.forward.y, 3));
            game.Do("wait 30");

            // The players spawn two units on either side of the origin along x.
            Assert.Equal(new Vector3(-2, 0, 0), Game.Player(0).transform.position);
            Assert.Equal(new Vector3(2, 0, 0), Game.Player(1).transform.position);
            // Three lives each is the default, because this test stores no Lives setting.
            Assert.All(new[] { Game.Player(0), Game.Player(1) }, p => Assert.Equal(3, p.m_Life));
            var panel = Game.Find<PlayerInGameUIElement>("PlayerInGameUI_P1");
            // P1's panel shows the second player's name, the life count as the text "3", the blue
            // outline and Avatar_0.
            Assert.Equal(("Player 2", "3", Color.blue, "Avatar_0"), (panel.PlayerName, panel.Lives, panel.ColorOutline, panel.SpriteAvatar.name));
            Assert.True(game.Host.Music.isPlaying);
            var bots = Object.FindObjectsOfType<Character>().Where(c => c.GetCharacterType() == behaviourCharacter.DummyBot).ToList();
            // Ten dummy bots are spawned, each with one life.
            Assert.Equal(10, bots.Count);
            Assert.All(bots, b => Assert.Equal(1, b.m_Life));
        }

        [Fact]
        public void J6_KeysMoveTheirPlayerOnly_MasksSwitchBlockAndDash()
        {
            var game = new Game().FaceOff();
            Character p0 = Game.Player(0);
            // The expected -0.45 is -2 + 31 × 3 / 60, which is 31 frames of walking at 3 units per
            // second at 60 frames per second. That count is the hold command's frame plus the
            // 30-frame wait.
            Assert.Equal(-0.45f, p0.transform.position.x, 2);
            Assert.Equal(2f, Game.Player(1).transform.position.x);

            // After 140 frames, the l press has switched to the green mask, and the model's
            // material has turned green to match.
            game.Do("press Keyboard l", "wait 140");
            Assert.Equal("Green", Game.Mask(p0));
            Assert.Equal(Color.green, p0.GetComponentInChildren<MeshRenderer>().material.color);

            // With the green mask worn, pressing l again starts a block. After 121 frames, just
            // over two seconds at 60 frames per second, the block has ended.
            game.Do("press Keyboard l");
            Assert.True(p0.m_IsBlocking);
            game.Do("wait 121");
            Assert.False(p0.m_IsBlocking);

            // The first i press and its 110-frame wait come before the measured press, and w is
            // held from here on.
            game.Do("press Keyboard i", "wait 110", "hold Keyboard w");
            float before = p0.transform.position.z;
            game.Do("press Keyboard i", "wait 80");

            // 81 frames of forward walking at 3 units per second (the press frame plus 80) give
            // 4.05 units, and the dash adds 2 units, so z grows by 6.05, checked to one decimal
            // place.
            Assert.Equal(before + 81 * 3f / 60f + 2f, p0.transform.position.z, 1);
            Assert.True(p0.GetComponentInChildren<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void J7_PunchesTakeLivesUntilTheLastPlayerAliveWins()
        {
            var game = new Game().FaceOff();
            // FaceOff left P1 within reach, so the first punch takes one life. The match goes on,
            // because P1 still has lives left.
            game.Do("press Keyboard j", "wait 20");

            Assert.Equal(2, Game.Player(1).m_Life);
            Assert.Equal("FallingBack", Game.Anim(Game.Player(1)));
            Assert.Equal("2", Game.Find<PlayerInGameUIElement>("PlayerInGameUI_P1").Lives);
            Assert.Equal("InGameScreen", game.Screen);

            // Two more punches, each after a wait of more than 100 frames, take the last two lives
            // and end the match.
            game.Do("wait 110", "press Keyboard j", "wait 130", "press Keyboard j", "wait 20");

            Assert.Equal(0, Game.Player(1).m_Life);
            // Because display names count from one, P0 is reported as "Player 1".
            Assert.Equal("Player 1 Wins!", ((GameOverScreen)game.Host.Tab.CurrentScreen).CurrentWinnerText);
            Assert.True(Game.Player(0).GetComponentInChildren<Animator>().GetBool(Animator.StringToHash("IsGameOver")));
            Assert.Contains(Game.Player(0).GetComponentsInChildren<Transform>(), t => t.name == "Face_Player0");
        }

        [Fact]
        public void J8_BotsWanderAndSwitchMasks_StopWhenKilled_AreRemovedAtTheEnd()
        {
            // The bots and their start positions are captured right after StartMatch, before any
            // wait.
            var game = new Game().StartMatch();
            var bots = Object.FindObjectsOfType<BotService>().Select(b => b.GetComponent<Character>()).ToList();
            var start = bots.Select(b => b.transform.position).ToList();

            game.Do("wait 240");

            // After 240 frames, at least one bot wears a mask other than Red and at least one has
            // moved.
            Assert.Contains(bots, b => Game.Mask(b) != "Red");
            Assert.Contains(bots, b => b.transform.position != start[bots.IndexOf(b)]);

            // The life is set to 0 directly, with no punch. The position taken one frame later
            // must stay the same for 120 more frames, and the bot's animator must stop.
            bots[0].m_Life = 0;
            game.Do("wait 1");
            Vector3 dead = bots[0].transform.position;
            game.Do("wait 120");
            Assert.Equal(dead, bots[0].transform.position);
            Assert.Equal(0f, bots[0].GetComponentInChildren<Animator>().speed);

            // One frame after n is pressed, no BotService is left in the scene.
            game.Do("press Keyboard n", "wait 1");
            Assert.Empty(Object.FindObjectsOfType<BotService>());
        }

        [Fact]
        public void J9_TheNavMeshWandererWalksToPointsTurningAtACappedRate()
        {
            var game = new Game();
            Transform wanderer = Object.FindObjectOfType<BotVM>().transform;
            Vector3 start = wanderer.position;
            float largestTurn = 0f;
            int still = 0;
            // Over 600 frames this records the largest rotation seen in one frame and counts the
            // frames in which the position did not change at all.
            for (int frame = 0; frame < 600; frame++)
            {
                (Vector3 position, Quaternion rotation) = (wanderer.position, wanderer.rotation);
                game.Host.RunFrames(1);
                largestTurn = System.Math.Max(largestTurn, Quaternion.Angle(rotation, wanderer.rotation));
                still += wanderer.position == position ? 1 : 0;
            }

            Assert.NotEqual(start, wanderer.position);
            // The largest single-frame turn must be at least 1 degree and at most 9.01, a small
            // margin above 9 degrees.
            Assert.InRange(largestTurn, 1f, 9.01f);
            // Between 30 and 570 of the 600 frames must be still, so the wanderer both pauses and
            // moves for at least 5% of the time each.
            Assert.InRange(still, 30, 570);
        }

        [Fact]
        public void J10_GameOver_ReplayKeepsThePlayers_IntroMenuGoesBack()
        {
            var game = new Game().StartMatch();
            // Killing P1 directly, with no punch, brings on game over after n is pressed. In this
            // case the winner text is the fixed literal checked below, not a player name as in J7.
            Game.Player(1).m_Life = 0;
            game.Do("wait 10", "press Keyboard n", "wait 30");
            Assert.Equal("GameOverScreen", game.Screen);
            Assert.Equal("JOBIJOBA", ((GameOverScreen)game.Host.Tab.CurrentScreen).CurrentWinnerText);

            game.Do("click OnReplayButtonEvent", "wait 30");
            Assert.Equal("InGameScreen", game.Screen);
            // After replay there are still exactly two panels, so the old ones were not
            // duplicated, and P1 is back at its spawn point.
            Assert.Equal(2, Object.FindObjectsOfType<PlayerInGameUIElement>().Length);
            Assert.Equal(new Vector3(2, 0, 0), Game.Player(1).transform.position);
            game.Do("wait 100");
            // After 100 frames P1's animator runs at normal speed again.
            Assert.Equal(1f, Game.Player(1).GetComponentInChildren<Animator>().speed);

            game.Do("press Keyboard n", "wait 30", "click OnIntroMenuButtonEvent", "wait 30");
            Assert.Equal("IntroScreen", game.Screen);
        }

        [Fact]
        public void J11_SettingsAreLoadedAndWrittenBack_FoldSwitchesThePanels()
        {
            // Runs before the scene is built, writing into the new PlayerPrefs file so that the
            // settings popup loads these values at start-up.
            var game = new Game(() =>
            {
                PlayerPrefs.SetInt("MusicOn", 0);
                PlayerPrefs.SetString("Lives", "5");
            });
            SettingsPopUpVM settings = game.Host.Settings;
            // MusicOn and Lives come from the stored values, while the delay shows 1.2 because
            // nothing was stored for it.
            Assert.Equal((false, "1.2", "5"), (settings.MusicOn, settings.DelayMaskText, settings.LivesText));

            game.Do("click OnFoldedEvent");
            // Folding and unfolding swap the two panels' alpha values and switch whether the
            // unfolded panel can be used.
            Assert.Equal((0f, 1f, true), (settings.AlphaFolded, settings.AlphaUnFolded, settings.InteractableUnFolded));
            game.Do("click OnUnFoldedEvent");
            Assert.Equal((1f, 0f, false), (settings.AlphaFolded, settings.AlphaUnFolded, settings.InteractableUnFolded));
        }

        [Fact]
        public void J12_PlayerVMMovesAndTurnsFromInputAndLogsTheActions()
        {
            var game = new Game();
            Transform player = Object.FindObjectOfType<PlayerVM>().transform;
            // Game.Output catches everything written to the console while the commands run.
            string log = Game.Output(() => game.Do("plug keyboard", "hold Keyboard d", "wait 29", "release Keyboard d", "press Keyboard k"));

            // The hold command's frame plus 29 waited frames make 30 frames at 4.5 units per
            // second, so x = 30 × 4.5 / 60 = 2.25, starting from x = 0.
            Assert.Equal(30 * 4.5f / 60f, player.position.x, 3);
            // After walking right, the PlayerVM faces +x.
            Assert.Equal(1f, player.forward.x, 3);
            Assert.Contains("[PlayerVM] BLUE", log);
        }
    }
}
