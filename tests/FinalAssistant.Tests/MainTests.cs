/*
 * Runs PersonalAssistant.Main against the stub host under xUnit, which builds a new MainTests for
 * each fact, so each fact starts from Host.NewGame with console output captured in its own
 * StringWriter. Press empties that writer and, for each key, raises KeyDown, one frame with
 * Game.Key set and KeyUp, returning just what those presses printed. Facts check that text and the
 * static World, Game and ped state; Host.Pass adds keyless frames, and Game.GameTime is set
 * directly to reach timed events.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using Xunit;

namespace FinalAssistant.Tests
{
    // Plays PersonalAssistant.Main as stubs/GTA5 does: a new game, the script, then keys and frames.
    public class MainTests
    {
        StringWriter output = new StringWriter();
        Ped player;

        public MainTests()
        {
            // Console.SetOut is process-wide, so the script's printing lands in this instance's
            // buffer until the next instance replaces it.
            Console.SetOut(output);
            Host.NewGame();
            player = Game.Player.Character;
            new PersonalAssistant.Main();
            // One frame runs the script's first Tick; the marker it draws is what
            // LoadShowsShopAndReadsKeys finds, as Frame empties World.Markers before each Tick.
            Host.Pass(1);
        }

        string Press(params Keys[] keys)
        {
            // Clearing first leaves only the text these keys printed, not the load messages or
            // earlier presses.
            output.GetStringBuilder().Clear();
            foreach (var key in keys)
            {
                Host.Press(key);
            }
            return output.ToString();
        }

        Ped HireAtShop()
        {
            // At this spot E opens the hire menu and Enter takes its first entry; the hired ped is
            // taken to be the last one added to World.Peds.
            player.Position = new Vector3(-434f, -1722f, 18.4f);
            Press(Keys.E, Keys.Enter);
            return World.Peds.Last();
        }

        // Street hire is random: K until the wanted answer shows.
        string PressKUntil(string answer)
        {
            // After 100 presses without the answer it returns the empty string, which
            // StreetHireRefusedAndDeclined uses to prove a text never shows.
            for (int i = 0; i < 100; i++)
            {
                var shown = Press(Keys.K);
                if (shown.Contains(answer))
                {
                    return shown;
                }
                Thread.Sleep(20);
            }
            return "";
        }

        [Fact]
        public void LoadShowsShopAndReadsKeys()
        {
            Assert.Contains("Welcome To Merryweather's Personal Assistants", output.ToString());
            Assert.DoesNotContain("error loading", output.ToString());
            Assert.Equal(-1723.7f, World.Blips.Single().Position.Y);
            Assert.Equal("UpsideDownCone at (-434.09, -1723.7, 18.4) Yellow", World.Markers.Single());
            Assert.Contains("Cannot open Assistant Menu if you do not have an active assistant.", Press(Keys.G));
        }

        [Fact]
        public void KeyThatIsNoKeyGivesTheErrorNotification()
        {
            // The shipped ini is restored in finally, so later facts load the real keys even if an
            // assertion fails.
            var shipped = File.ReadAllText("scripts/PersonalAssistant.ini");
            try
            {
                // NotAKey names no Keys member, so the stub's GetValue throws from Enum.Parse
                // while the second script instance loads.
                File.WriteAllText("scripts/PersonalAssistant.ini", "[Keys]\nOpenAssistantOptions = NotAKey\n");
                new PersonalAssistant.Main();
                Assert.Contains("error loading PersonalAssistant.ini", output.ToString());
            }
            finally
            {
                File.WriteAllText("scripts/PersonalAssistant.ini", shipped);
            }
        }

        [Fact]
        public void ShopPrompt()
        {
            player.Position = new Vector3(-434f, -1721f, 18.4f);
            // Pressing Keys.None runs one frame with no key and returns what that frame printed.
            Assert.Contains("Press ~o~E~w~ to hire a new Assistant", Press(Keys.None));
            HireAtShop();
            Assert.Contains("You cannot hire more than one assistant.", output.ToString());
        }

        [Fact]
        public void HireMenuAtShop()
        {
            Assert.DoesNotContain("Hire Menu", Press(Keys.E));
            player.Position = new Vector3(-434f, -1722f, 18.4f);
            Assert.Contains("Hire Menu", Press(Keys.E, Keys.Down));
            Assert.Contains("~b~Hipster", Press(Keys.Right));
            Assert.Contains("Screen fades out", Press(Keys.Up, Keys.Enter));
            Assert.Equal(587703123, World.Peds.Last().Model.Hash);
            Assert.DoesNotContain("Hire Menu", Press(Keys.Down));
            var peds = World.Peds.Count;
            Press(Keys.E, Keys.Enter);
            Assert.Equal(peds, World.Peds.Count);
        }

        [Fact]
        public void RandomModel()
        {
            player.Position = new Vector3(-434f, -1722f, 18.4f);
            Press(Keys.E, Keys.Down);
            Assert.Contains("~b~Random", Press(Keys.Right, Keys.Right, Keys.Right));
            Press(Keys.Up, Keys.Enter);
            // Three Rights reach the fourth list entry, whose model must be none of these three
            // hashes.
            Assert.DoesNotContain(World.Peds.Last().Model.Hash, new[] { 1264920838, 587703123, 1381498905 });
        }

        [Fact]
        public void AssistantAtWork()
        {
            var assistant = HireAtShop();
            player.RelationshipGroup = 7;
            Host.Pass(1);
            Assert.Equal(WeaponHash.SNSPistol, assistant.Weapons.Current);
            Assert.Equal(7, assistant.RelationshipGroup);
            // At heading 0 the offset (0, 2, 0) lies 2 ahead on +Y: from the hire spot (-434,
            // -1722, 18.4) that is (-434, -1720, 18.4).
            Assert.Equal(player.GetOffsetInWorldCoords(new Vector3(0f, 2f, 0f)), assistant.Position);
            player.CurrentVehicle = new Vehicle { Position = player.Position };
            Host.Pass(1);
            Assert.Same(player.CurrentVehicle, assistant.CurrentVehicle);
            Game.GameTime = 1099999;
            // Two frames move GameTime from 1099999 to 1100001, across 1100000, and exactly 75
            // must be charged.
            Host.Pass(2);
            Assert.Equal(100000 - 75, Game.Player.Money);
            assistant.Health = 0;
            // With health 0 IsDead is true, so this frame reports the death, and the next one
            // offers the shop again.
            Assert.Contains("Your Personal Assistant Has Died...", Press(Keys.None));
            Assert.Contains("Press ~o~E~w~ to hire", Press(Keys.None));
        }

        [Fact]
        public void AssistantMenu()
        {
            var assistant = HireAtShop();
            player.Heading = 90f;
            Assert.Contains("Assistant Menu", Press(Keys.G));
            Assert.Contains("~r~this is a WIP!", Press(Keys.Enter));
            var time = Game.GameTime;
            Assert.Contains("plays amb@code_human_wander_eating_donut_fat@male@base", Press(Keys.Down, Keys.Down, Keys.Enter));
            Assert.Equal(-90f, assistant.Heading);
            // Script.Wait only adds to GameTime, so a jump of at least 5000 during this press
            // shows the script waited 5 s while feeding.
            Assert.True(Game.GameTime - time >= 5000);
            Assert.Contains("~b~Assistant ~g~Teleported", Press(Keys.Down, Keys.Enter));
            Assert.DoesNotContain("Assistant Menu", Press(Keys.Down));
            Press(Keys.G, Keys.Down, Keys.Right);
            Assert.True(assistant.IsInvincible);
            Assert.Equal(100000 - 5 - 10000, Game.Player.Money);
            Press(Keys.Right);
            Assert.False(assistant.IsInvincible);
        }

        [Fact]
        public void EachFoodsPriceAndHealth()
        {
            HireAtShop();
            Press(Keys.G, Keys.Down);
            foreach (var food in new[] { new[] { 5, 15 }, new[] { 6, 18 }, new[] { 7, 22 } })
            {
                int money = Game.Player.Money, health = player.Health;
                // Down and Enter buy the current food, then Up and Right step the list to the next
                // one.
                Press(Keys.Down, Keys.Enter, Keys.Up, Keys.Right);
                Assert.Equal(money - food[0], Game.Player.Money);
                Assert.Equal(health + food[1], player.Health);
            }
            // After three foods the list sits on a fourth entry, expected to cost 50000 and fill
            // health to 200 even from 50.
            var rest = Game.Player.Money - 50000;
            player.Health = 50;
            Assert.Contains("MAX HEALTH", Press(Keys.Down, Keys.Enter));
            Assert.Equal(rest, Game.Player.Money);
            Assert.Equal(200, player.Health);
        }

        [Fact]
        public void BuyFoodWithAssistantNotInFront()
        {
            HireAtShop();
            Press(Keys.G, Keys.Down, Keys.Down);
            player.Position = new Vector3(0f, 0f, 0f);
            Assert.Contains("Your Assistant Can Only Give You Food If They Are In Front Of You", Press(Keys.Enter));
            Assert.Equal(100000, Game.Player.Money);
        }

        [Fact]
        public void HireOnStreet()
        {
            var ped = World.CreateRandomPed(player.GetOffsetInWorldCoords(new Vector3(0f, 5f, 0f)));
            Assert.Contains("can be hired as an assistant for $5000", PressKUntil("Hire Assistant? (Y/N)"));
            Assert.Contains("Assistant ~g~successfully ~w~hired.", Press(Keys.Y));
            Assert.Equal(100000 - 5000, Game.Player.Money);
            Assert.Equal(WeaponHash.SNSPistol, ped.Weapons.Current);
            Assert.Contains("Assistant Menu", Press(Keys.G));
        }

        [Fact]
        public void StreetHireRefusedAndDeclined()
        {
            // With no other ped near, 100 K presses must never print the "Script error" line
            // Host.Raise writes when a handler throws.
            Assert.Empty(PressKUntil("Script error"));
            World.CreateRandomPed(player.GetOffsetInWorldCoords(new Vector3(0f, 5f, 0f)));
            Assert.NotEmpty(PressKUntil("This ped does not want to be an assistant."));
            Assert.NotEmpty(PressKUntil("Hire Assistant? (Y/N)"));
            Assert.Contains("You have decided not to hire the assistant.", Press(Keys.N));
            Press(Keys.Y);
            Assert.Equal(100000, Game.Player.Money);
            Assert.Contains("Cannot open Assistant Menu", Press(Keys.G));
        }
    }
}
