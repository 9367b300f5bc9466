// Stand-in for GTA V and ScriptHookVDotNet's v2 script API (GTA, GTA.Math, GTA.Native): what PersonalAssistant.Main calls, in a plain world shown as printed lines.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;
using GTA.Native;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z);
        }
    }
}

namespace GTA.Native
{
    public enum WeaponHash { SNSPistol }
}

namespace GTA
{
    public enum Gender { Male, Female }
    public enum VehicleSeat { Passenger }
    public enum MarkerType { UpsideDownCone }

    public class Model
    {
        public int Hash;

        public Model(int hash)
        {
            Hash = hash;
        }
    }

    public class Blip
    {
        public Vector3 Position;
    }

    public class Script
    {
        public static List<Script> Scripts = new List<Script>();
        public EventHandler Tick;
        public KeyEventHandler KeyDown, KeyUp;
        /// <summary>
        /// Never read here: Host ticks every script each frame, where ScriptHookVDotNet waits
        /// Interval milliseconds between ticks.
        /// </summary>
        public int Interval;

        public Script()
        {
            Scripts.Add(this);
        }

        /// <summary>
        /// Only moves Game.GameTime on and runs no frames; in ScriptHookVDotNet the calling script
        /// pauses while the game keeps running.
        /// </summary>
        public static void Wait(int ms)
        {
            Game.GameTime += ms;
        }
    }

    public class ScriptSettings
    {
        Dictionary<string, string> values = new Dictionary<string, string>();

        public static ScriptSettings Load(string filename)
        {
            var settings = new ScriptSettings();
            string section = "";
            foreach (var line in File.ReadAllLines(filename).Select(l => l.Trim()))
            {
                if (line.StartsWith("["))
                {
                    section = line.Trim('[', ']');
                }
                else if (line.Contains("="))
                {
                    settings.values[section + "]" + line.Split('=')[0].Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            string value;
            // Only enum types parse here, and Enum.Parse throws on a name that is no member;
            // ScriptHookVDotNet also reads strings and numbers.
            return values.TryGetValue(section + "]" + name, out value) ? (T)Enum.Parse(typeof(T), value, true) : defaultvalue;
        }
    }

    public class Player
    {
        public Ped Character = new Ped();
        public int Money = 100000;
    }

    public static class Game
    {
        public static Player Player;
        public static int GameTime;
        // The key pressed in the current frame, as NativeUI reads the game's controls.
        public static Keys Key;

        /// <summary>
        /// The time is ignored and the fade is only printed; the game fades over that many
        /// milliseconds.
        /// </summary>
        public static void FadeScreenOut(int time)
        {
            Console.WriteLine("Screen fades out");
        }

        public static void FadeScreenIn(int time)
        {
            Console.WriteLine("Screen fades in");
        }
    }

    public static class UI
    {
        internal static string subtitle;
        static int subtitleEnd;

        public static void Notify(string message)
        {
            Console.WriteLine("Notification: " + message);
        }

        public static void Notify(string message, bool blinking)
        {
            Notify(message);
        }

        public static void ShowSubtitle(string message)
        {
            ShowSubtitle(message, 2500);
        }

        public static void ShowSubtitle(string message, int duration)
        {
            if (message != subtitle || Game.GameTime >= subtitleEnd)
            {
                Console.WriteLine("Subtitle: " + message);
            }
            subtitle = message;
            subtitleEnd = Game.GameTime + duration;
        }
    }

    public class Entity
    {
        Vector3 position;
        public float Heading;

        public virtual Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        // X to the right, Y ahead, Z up, turned by the heading (0 looks along +Y, counter-clockwise).
        public Vector3 GetOffsetInWorldCoords(Vector3 offset)
        {
            double angle = Heading * System.Math.PI / 180;
            float cos = (float)System.Math.Cos(angle), sin = (float)System.Math.Sin(angle);
            // Only the heading turns the offset here; the game also applies pitch and roll.
            return new Vector3(Position.X + offset.X * cos - offset.Y * sin, Position.Y + offset.X * sin + offset.Y * cos, Position.Z + offset.Z);
        }
    }

    public class Vehicle : Entity
    {
    }

    public class Ped : Entity
    {
        public Model Model;
        public Gender Gender;
        public int Health = 200, RelationshipGroup;
        public bool IsInvincible, AlwaysKeepTask;
        /// <summary>
        /// A field here, so a ped can be put in or out of a vehicle at once; in ScriptHookVDotNet
        /// CurrentVehicle is read-only.
        /// </summary>
        public Vehicle CurrentVehicle;
        public WeaponCollection Weapons = new WeaponCollection();

        public Tasks Task
        {
            get { return new Tasks(this); }
        }

        public bool IsDead
        {
            get { return Health <= 0; }
        }

        // A ped in a vehicle is where the vehicle is, and moves it.
        public override Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : base.Position; }
            set
            {
                if (CurrentVehicle != null)
                {
                    CurrentVehicle.Position = value;
                }
                base.Position = value;
            }
        }

        public bool IsInVehicle()
        {
            return CurrentVehicle != null;
        }

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            CurrentVehicle = vehicle;
            Position = vehicle.Position;
        }
    }

    public class WeaponCollection
    {
        public WeaponHash? Current;

        /// <summary>
        /// Ammo and both flags are ignored and the weapon always becomes current, even when
        /// equipNow is false, unlike the game.
        /// </summary>
        public void Give(WeaponHash weapon, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
            Current = weapon;
        }
    }

    public class Tasks
    {
        Ped ped;

        public Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public void GoTo(Vector3 position, bool ignorePaths)
        {
            // Moves the ped at once and out of any vehicle; in the game GoTo starts a task that
            // travels there over time.
            ped.CurrentVehicle = null;
            ped.Position = position;
        }

        public void EnterVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            ped.SetIntoVehicle(vehicle, seat);
        }

        public void PlayAnimation(string animDict, string animName, float speed, int duration, bool loop, float playbackRate)
        {
            Console.WriteLine("Ped " + ped.Model.Hash + " plays " + animDict + " " + animName);
        }

        public void ClearAllImmediately()
        {
        }
    }

    public static class World
    {
        public static List<Ped> Peds = new List<Ped>();
        public static List<Blip> Blips = new List<Blip>();
        public static List<string> Markers = new List<string>();
        static Random random = new Random();

        public static Blip CreateBlip(Vector3 position)
        {
            Blips.Add(new Blip { Position = position });
            return Blips.Last();
        }

        public static Ped CreatePed(Model model, Vector3 position)
        {
            Peds.Add(new Ped { Model = model, Position = position });
            return Peds.Last();
        }

        public static Ped CreateRandomPed(Vector3 position)
        {
            var ped = CreatePed(new Model(random.Next()), position);
            ped.Gender = (Gender)random.Next(2);
            return ped;
        }

        public static Vector3 GetNextPositionOnStreet(Vector3 position)
        {
            // Returns the position unchanged; ScriptHookVDotNet gives a nearby point on a road.
            return position;
        }

        public static float GetDistance(Vector3 origin, Vector3 destination)
        {
            float x = origin.X - destination.X, y = origin.Y - destination.Y, z = origin.Z - destination.Z;
            return (float)System.Math.Sqrt(x * x + y * y + z * z);
        }

        public static Ped GetClosestPed(Vector3 position, float radius)
        {
            return Peds.Where(p => p != Game.Player.Character && GetDistance(p.Position, position) <= radius).OrderBy(p => GetDistance(p.Position, position)).FirstOrDefault();
        }

        public static Ped[] GetNearbyPeds(Ped ped, float radius)
        {
            return Peds.Where(p => p != ped && GetDistance(p.Position, ped.Position) <= radius).ToArray();
        }

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color)
        {
            Markers.Add(type + " at " + pos + " " + color.Name);
        }
    }

    // The host's part: what the game does around its scripts.
    public static class Host
    {
        public static void NewGame()
        {
            Script.Scripts.Clear();
            World.Peds.Clear();
            World.Blips.Clear();
            Game.GameTime = 0;
            UI.subtitle = null;
            Game.Player = new Player();
            Game.Player.Character.Position = new Vector3(-400f, -1700f, 18.4f);
            World.Peds.Add(Game.Player.Character);
        }

        public static void Press(Keys key)
        {
            Raise(s => s.KeyDown?.Invoke(s, new KeyEventArgs(key)));
            Game.Key = key;
            Frame();
            Game.Key = Keys.None;
            Raise(s => s.KeyUp?.Invoke(s, new KeyEventArgs(key)));
        }

        public static void Pass(int ms)
        {
            for (int i = 0; i < ms; i++)
            {
                Frame();
            }
        }

        static void Frame()
        {
            World.Markers.Clear();
            Raise(s => s.Tick?.Invoke(s, EventArgs.Empty));
            Game.GameTime++;
        }

        // A script's handler that throws is reported, and the game goes on.
        static void Raise(Action<Script> call)
        {
            foreach (var script in Script.Scripts.ToArray())
            {
                try
                {
                    call(script);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Script error: " + e.Message);
                }
            }
        }
    }
}
