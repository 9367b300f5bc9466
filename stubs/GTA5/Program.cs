// Stand-in for GTA V with ScriptHookVDotNet: begins a game, creates the mod's script and plays it on commands typed or piped in.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;

namespace GTA5
{
    class Program
    {
        static void Main()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Host.NewGame();
            new PersonalAssistant.Main();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ');
                var player = Game.Player.Character;
                Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
                Keys key;
                try
                {
                    if (words.Length == 1 && !char.IsDigit(line.Trim()[0]) && Enum.TryParse(words[0], true, out key))
                    {
                        Host.Press(key);
                    }
                    else if (words[0] == "goto")
                    {
                        player.Position = new Vector3(number(1), number(2), number(3));
                    }
                    else if (line == "ped")
                    {
                        World.CreateRandomPed(player.GetOffsetInWorldCoords(new Vector3(0f, 2f, 0f)));
                    }
                    else if (line == "car")
                    {
                        player.CurrentVehicle = player.IsInVehicle() ? null : new Vehicle { Position = player.Position };
                    }
                    else if (words[0] == "hurt")
                    {
                        var ped = World.GetClosestPed(player.Position, float.MaxValue);
                        if (!ped.IsInvincible)
                        {
                            ped.Health -= (int)number(1);
                        }
                    }
                    else if (words[0] == "wait")
                    {
                        Host.Pass((int)number(1));
                    }
                    else
                    {
                        throw new FormatException();
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("Commands: a key (E, G, K, Y, N, Up, Down, Left, Right, Enter, ...), goto X Y Z, ped, car, hurt N, wait MS");
                    continue;
                }
                Console.WriteLine("Player at {0} heading {1} health {2} money ${3}{4}", player.Position, player.Heading, player.Health, Game.Player.Money, player.IsInVehicle() ? " in a car" : "");
                foreach (var ped in World.Peds.Where(p => p != player))
                {
                    Console.WriteLine("Ped {0} at {1} health {2}{3} weapon {4}{5}", ped.Model.Hash, ped.Position, ped.Health, ped.IsInvincible ? " invincible" : "", ped.Weapons.Current?.ToString() ?? "none", ped.IsInVehicle() ? " in a car" : "");
                }
                foreach (var blip in World.Blips)
                {
                    Console.WriteLine("Blip at " + blip.Position);
                }
                foreach (var marker in World.Markers)
                {
                    Console.WriteLine("Marker " + marker);
                }
            }
        }
    }
}
