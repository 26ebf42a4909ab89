/*
 * Runs the template's example program and checks its printed lines. RunExample resets the engine,
 * runs Main through Game.Output and splits the text into trimmed lines. Transition takes the lines
 * after the last header starting with a given text, stops at the next "--" header, and strips any
 * "frame…: " prefix. Tests then compare these slices exactly or look for single lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace MaskAttack.Tests
{
    /// <summary>The template's jobs, through its example: each transition's calls in order, loading, the factory.</summary>
    public class TemplateJobsTests
    {
        private static string[] RunExample()
        {
            // Resetting first means each test's output comes from a freshly reset engine.
            Engine.Reset();
            // Trimming lets expected strings skip indentation and any trailing carriage return.
            return Game.Output(TemplateExample.Program.Main).Split('\n').Select(l => l.Trim()).ToArray();
        }

        /// <summary>The calls and what stays under the canvas, after the last line that starts the given transition.</summary>
        private static string[] Transition(string[] output, string start) =>
            output.Skip(System.Array.FindLastIndex(output, l => l.StartsWith(start)) + 1).TakeWhile(l => !l.StartsWith("--"))
                .Select(l => l.Contains(": ") && l.StartsWith("frame") ? l.Substring(l.IndexOf(": ") + 2) : l).ToArray();

        [Fact]
        public void T1_EachTransitionTypeCallsWillAndDidInItsOrder_ThenDestroysThePreviousScreen()
        {
            string[] output = RunExample();

            // Here the old screen finishes both calls before the new one starts; the last entry
            // checks that only the new screen stays under the canvas.
            Assert.Equal(new[] { "HomeScreen(Clone).OnWillDesappear(animated: True)", "HomeScreen(Clone).OnDidDisappear(animated: True)",
                "SettingsScreen(Clone).OnWillAppear(animated: True)", "SettingsScreen(Clone).OnDidAppear(animated: True)",
                "Under the canvas: SettingsScreen(Clone)" }, Transition(output, "-- ActiveScreen(\"Screens/Settings\")"));
            // Both Will calls come before both Did calls, so the two screens change at once.
            Assert.Equal(new[] { "SettingsScreen(Clone).OnWillDesappear(animated: True)", "ShopScreen(Clone).OnWillAppear(animated: True)",
                "SettingsScreen(Clone).OnDidDisappear(animated: True)", "ShopScreen(Clone).OnDidAppear(animated: True)",
                "Under the canvas: ShopScreen(Clone)" }, Transition(output, "-- LoadScreen(\"Screens/Shop\")"));
            // The new screen appears unanimated before the old one leaves with animation.
            Assert.Equal(new[] { "CreditsScreen(Clone).OnWillAppear(animated: False)", "CreditsScreen(Clone).OnDidAppear(animated: False)",
                "ShopScreen(Clone).OnWillDesappear(animated: True)", "ShopScreen(Clone).OnDidDisappear(animated: True)",
                "Under the canvas: CreditsScreen(Clone)" }, Transition(output, "-- LoadScreen(\"Screens/Credits\")"));
            // The new screen appears fully before the old one starts to leave.
            Assert.Equal(new[] { "HomeScreen(Clone).OnWillAppear(animated: True)", "HomeScreen(Clone).OnDidAppear(animated: True)",
                "CreditsScreen(Clone).OnWillDesappear(animated: True)", "CreditsScreen(Clone).OnDidDisappear(animated: True)",
                "Under the canvas: HomeScreen(Clone)" }, Transition(output, "-- ActiveScreen(prefab)"));
        }

        [Fact]
        public void T2_AnAddressablesLoadGivesTheScreen_AFailedOneGivesNull()
        {
            string[] output = RunExample();

            Assert.Contains("-- LoadScreen(\"Screens/Shop\"): ShopScreen(Clone), AppearBySimultaneousCrossFading", output);
            // A failed load prints null in place of a screen.
            Assert.Contains("LoadScreen gave: null", output);
        }

        [Fact]
        public void T3_TheFactoryMakesAViewModelAroundItsModel_WhichRaisesItsPropertyChange()
        {
            string[] output = RunExample();

            Assert.Contains("Created PlayerViewModel around Player 1, Score = 0", output);
            Assert.Contains("PropertyChanged: Score = 10", output);
        }
    }
}
