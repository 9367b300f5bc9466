/*
 * Runs a game script that lets the player hire one ped as an assistant, either from a hire menu at
 * a fixed map point or by picking a nearby ped on the street. The constructor builds two NativeUI
 * menus, reads key bindings from an ini file and subscribes the tick and key handlers. Menu and
 * key handlers change shared state (isActive, assistant, doRand, modelHash, currentFood, waiting,
 * streetBuyActive). OnTick reads that state on every tick: it draws the menus, shows prompts at
 * the hire point and, while isActive is true, makes the assistant follow the player or board the
 * player's vehicle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using NativeUI;
using System.Drawing;

namespace PersonalAssistant
{
    public class Main : Script
    {
        /// <summary>
        /// Filled by LoadSettings and read only there for the two key bindings.
        /// </summary>
        ScriptSettings Config;

        private MenuPool menuPool = new MenuPool();
        /// <summary>
        /// Created when the script object is constructed; the same coordinates are used for the
        /// marker and the 4-unit distance checks in OnKeyDown and OnTick.
        /// </summary>
        private Blip shopblip = World.CreateBlip(new Vector3(-434.09f, -1723.7f, 18.4f));

        private UIMenu spawnMenu;
        private UIMenu assistantMenu;

        private UIMenuItem spawnPed;
        private UIMenuItem shootNearPed;

        private UIMenuItem teleportToPlayer;

        private UIMenuItem buyFood;
        private UIMenuListItem foodItem;

        private UIMenuListItem modelItem;
        private UIMenuListItem assistantGodmode;

        private Ped nearestPed;

        private Ped assistant;

        /// <summary>
        /// True when "Random" is chosen in modelItem; hiring then uses CreateRandomPed and ignores
        /// modelHash.
        /// </summary>
        private bool doRand = false;

        /// <summary>
        /// Matches index 0 of modelItem, so hiring without changing the list uses this model.
        /// </summary>
        private Model modelHash = new Model(1264920838);

        private List<Object> modelList;
        private List<Object> foods;
        private string walkStatus = "Wait";

        private List<Object> godmodeList;

        private bool isShooting = false;

        private bool isGivingFood = false;

        /// <summary>
        /// Set for the length of the food animation so OnTick does not issue a GoTo task, which
        /// would replace the animation.
        /// </summary>
        private bool waiting = false;

        /// <summary>
        /// Set by a menu hire or a street hire confirmed with Y, and cleared on death or refusal;
        /// it gates the assistant menu and all per-tick assistant logic.
        /// </summary>
        private bool isActive = false;

        /// <summary>
        /// A 1-based food code matching the branches of giveFood: the foodItem list index plus one.
        /// </summary>
        private int currentFood = 1;

        /// <summary>
        /// Makes the welcome notification run only on the first tick.
        /// </summary>
        private bool isJustLoaded = true;

        private bool isHelpTextActive = false;

        private string currentHelpText = "";

        private Keys menuOpenKey;
        private Keys hirePedStart;
        /// <summary>
        /// True between a street hire offer and the player's Y or N answer.
        /// </summary>
        private bool streetBuyActive = false;

        /// <summary>
        /// ProcessMenus runs before LoadSettings, so the menus exist even when loading the ini
        /// fails. An Interval of 1 asks for OnTick to run with a 1 ms gap, so menus are processed
        /// as often as the script loop allows.
        /// </summary>
        public Main()
        {
            ProcessMenus();
            LoadSettings();

            Tick += OnTick;

            KeyDown += OnKeyDown;
            KeyUp += OnKeyUp;

            this.Interval = 1;
        }

        /// <summary>
        /// Moves the assistant only while isActive is true; otherwise the call does nothing.
        /// </summary>
        private void TeleportAssistant(Vector3 Position)
        {
            if (isActive)
            {
                assistant.Position = Position;
            }
        }

        //MENU CODE
        private void ProcessMenus()
        {
            // The order of each list matters: OnListChange maps these positions to state by index.
            foods = new List<Object> { "Hotdog (15 Health)", "Hamburger (18 Health)", "Salad (22 Health)", "Super Bar (Max)"};
            modelList = new List<Object> { "Body Builder", "Hipster", "Stripper", "Random" };
            godmodeList = new List<Object> { "Off", "On" };


            spawnMenu = new UIMenu("Personal Assistant", "~b~Hire Menu");
            // The assistant menu has an empty title and a plain rectangle banner, and is drawn
            // with an offset of (0, -106).
            assistantMenu = new UIMenu("", "~b~Assistant Menu", new Point(0, -106));
            assistantMenu.SetBannerType(new UIResRectangle());

            spawnPed = new UIMenuItem("Hire New Assistant", "Hires a new assistant with current model... ");
            modelItem = new UIMenuListItem("Assistant Model", modelList, 0);

            shootNearPed = new UIMenuItem("Shoot at nearest ped", "Shoots the nearest ped... ");

            foodItem = new UIMenuListItem("Food:", foods, 0);
            buyFood = new UIMenuItem("Buy Food", "Buys the food selected above...");

            teleportToPlayer = new UIMenuItem("Teleport", "Teleports the assistant to you.");

            assistantGodmode = new UIMenuListItem("Assistant Godmode", godmodeList, 0);

            // The order items are added sets the indexes ItemSelectHandler switches on: spawnMenu
            // 0 is hire; assistantMenu 0 shoot, 1 food list, 2 buy food, 3 teleport, 4 godmode.
            spawnMenu.AddItem(spawnPed);
            spawnMenu.AddItem(modelItem);

            assistantMenu.AddItem(shootNearPed);
            assistantMenu.AddItem(foodItem);
            assistantMenu.AddItem(buyFood);
            assistantMenu.AddItem(teleportToPlayer);
            assistantMenu.AddItem(assistantGodmode);

            menuPool.Add(spawnMenu);
            menuPool.Add(assistantMenu);

            // Both menus share the same handlers, which branch on the sender.
            spawnMenu.OnItemSelect += this.ItemSelectHandler;
            assistantMenu.OnItemSelect += this.ItemSelectHandler;

            spawnMenu.OnListChange += this.OnListChange;
            assistantMenu.OnListChange += this.OnListChange;

            // Resets each menu's selection to its first item now that all items are added.
            assistantMenu.RefreshIndex();
            spawnMenu.RefreshIndex();
        }

        private void LoadSettings()
        {
            try
            {
                // Path is relative to the game folder; GetValue falls back to G and K when an
                // entry is absent.
                Config = ScriptSettings.Load("./scripts/PersonalAssistant.ini");
                menuOpenKey = Config.GetValue<Keys>("Keys", "OpenAssistantOptions", Keys.G);
                hirePedStart = Config.GetValue<Keys>("Keys", "HirePedOnStreet", Keys.K);
            }
            catch (Exception)
            {
                // Only notifies; both keys then keep their default Keys value, Keys.None.
                UI.Notify("~r~There was an error loading PersonalAssistant.ini, force-closing mod.");
            }
        }

        /// <summary>
        /// Turns list scrolling into state: model choice for the hire menu, and food choice or
        /// godmode for the assistant menu.
        /// </summary>
        void OnListChange(UIMenu sender, UIMenuListItem list, int index)
        {
            if(sender == spawnMenu) { 
                if (list == modelItem)
                {
                    // Index follows modelList order; case 3 sets doRand but leaves modelHash at
                    // the last fixed model.
                    switch(index)
                    {
                        case 0:
                            doRand = false;
                            modelHash = new Model(1264920838);
                            UI.Notify("~b~Body Builder", true);
                            break;

                        case 1:
                            doRand = false;
                            modelHash = new Model(587703123);
                            UI.Notify("~b~Hipster", true);
                            break;

                        case 2:
                            doRand = false;
                            modelHash = new Model(1381498905);
                            UI.Notify("~b~Stripper", true);
                            break;

                        case 3:
                            doRand = true;
                            UI.Notify("~b~Random", true);
                            break;

                    }
                }
            }

            if(sender == assistantMenu)
            {
                if(list == foodItem)
                {
                    // Maps index to code one higher, e.g. index 2 (Salad) gives currentFood 3.
                    switch (index) {
                        case 0:
                            currentFood = 1;
                            break;

                        case 1:
                            currentFood = 2;
                            break;

                        case 2:
                            currentFood = 3;
                            break;

                        case 3:
                            currentFood = 4;
                            break;
                    }

                }

                if (list == assistantGodmode)
                {
                    // Each switch to On deducts 10000, so going On, Off, On costs 20000 in total;
                    // Off is free.
                    switch(index)
                    {
                        case 0:
                            UI.Notify("Assistant Godmode ~r~OFF");
                            assistant.IsInvincible = false;
                            break;

                        case 1:
                            UI.Notify("Assistant Godmode ~g~ON");
                            assistant.IsInvincible = true;
                            Game.Player.Money = Game.Player.Money - 10000;
                            break;
                    }
                }
            }
        }

        void ItemSelectHandler(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            if (sender == spawnMenu)
            {
                switch (index)
                {
                    case 0:
                        // isActive is set before the fade, so any later select of this item is
                        // ignored while an assistant exists.
                        if (isActive)
                        {
                            break;
                        }
                        isActive = true;
                        if (doRand == false)
                        {
                            // Fades out for 700 ms and waits the same time, so the player is moved
                            // to the next street position and the ped is created 5 units along the
                            // player's local X axis while the screen is black.
                            Game.FadeScreenOut(700);
                            Script.Wait(700);
                            Game.Player.Character.Position = World.GetNextPositionOnStreet(Game.Player.Character.Position);
                            assistant = World.CreatePed(modelHash, Game.Player.Character.GetOffsetInWorldCoords(new Vector3(5.0f, 0.0f, 0.0f)));
                            Game.FadeScreenIn(700);
                            spawnMenu.Visible = false;
                        } else
                        {
                            Game.FadeScreenOut(700);
                            Script.Wait(700);
                            Game.Player.Character.Position = World.GetNextPositionOnStreet(Game.Player.Character.Position);
                            assistant = World.CreateRandomPed(Game.Player.Character.GetOffsetInWorldCoords(new Vector3(5.0f, 0.0f, 0.0f)));
                            Game.FadeScreenIn(700);
                            spawnMenu.Visible = false;
                        }
                        break;
                }
            } else if (sender == assistantMenu)
            {
                switch (index)
                {
                    // Index 1 is the food list itself, so selecting it does nothing; foods are
                    // bought through index 2.
                    case 0:
                        UI.ShowSubtitle("~r~this is a WIP!", 3000);
                        break;

                    case 1:
                        break;

                    case 2:
                        // Measures from a point 3 units in front of the player (local Y) to the
                        // assistant; food is given only within 3 units of that point.
                        float distance = World.GetDistance(Game.Player.Character.GetOffsetInWorldCoords(new Vector3(0.0f, 3.0f, 0.0f)), assistant.Position);
                        if(distance <= 3.0f)
                        {
                            // Food is paid for and applied before the animation; the assistant is
                            // turned to face the player, and waiting stays true across the 5000 ms
                            // Script.Wait, which also pauses this script.
                            giveFood(currentFood);
                            assistant.Heading = Game.Player.Character.Heading - 180.0f;
                            waiting = true;
                            assistant.Task.ClearAllImmediately();
                            assistant.Task.PlayAnimation("amb@code_human_wander_eating_donut_fat@male@base", "static", 8.0f, -1, false, 0.0f);
                            Script.Wait(5000);
                            waiting = false;
                        } else
                        {
                            UI.Notify("Your Assistant Can Only Give You Food If They Are In Front Of You");
                        }
                        break;

                    case 3:
                        // On foot the assistant is moved 3 units ahead of the player; in a vehicle
                        // it is warped into the passenger seat. The notification is shown in both
                        // cases.
                        assistantMenu.Visible = false;
                        if(Game.Player.Character.IsInVehicle() == false)
                        {
                            TeleportAssistant(Game.Player.Character.GetOffsetInWorldCoords(new Vector3(0.0f, 3.0f, 0.0f)));
                        } else
                        {
                            assistant.SetIntoVehicle(Game.Player.Character.CurrentVehicle, VehicleSeat.Passenger);
                        }
                        UI.Notify("~b~Assistant ~g~Teleported");
                        break;

                }
            }
        }

        /// <summary>
        /// Charges money and heals the player for food codes 1 to 4; any other code does nothing.
        /// Example: code 1 with health 150 gives 165 and costs 5.
        /// </summary>
        private void giveFood(int food)
        {
            if(food == 1)
            {
                Game.Player.Money = Game.Player.Money - 5;
                Game.Player.Character.Health = Game.Player.Character.Health + 15;
                UI.ShowSubtitle("Eating Hotdog. +15 Health", 1750);
            }

            if(food == 2)
            {
                Game.Player.Money = Game.Player.Money - 6;
                Game.Player.Character.Health = Game.Player.Character.Health + 18;
                UI.ShowSubtitle("Eating Hamburger. +18 Health", 1750);
            }

            if(food == 3)
            {
                // Convert.ToInt32 rounds 6.75 to 7, so a salad costs 7.
                Game.Player.Money = Game.Player.Money - Convert.ToInt32(6.75);
                Game.Player.Character.Health = Game.Player.Character.Health + 22;
                UI.ShowSubtitle("Eating Salad. +22 Health", 1750);
            }

            if(food == 4)
            {
                Game.Player.Money = Game.Player.Money - 50000;
                UI.ShowSubtitle("Eating A GOD DAMN SUPER ENERGY BAR. MAX HEALTH", 1750);
                // Sets health to 200 outright rather than adding to it.
                Game.Player.Character.Health = 200;
            }


        }





        //KEYBIND EVENTS
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            // E opens or closes the hire menu only within 4 units of the hire point.
            if(e.KeyCode == Keys.E)
            {
                float distance = World.GetDistance(Game.Player.Character.Position, new Vector3(-434.09f, -1723.7f, 18.4f));
                if(distance <= 4f)
                {
                    spawnMenu.Visible = !spawnMenu.Visible;
                }
            }
            if(e.KeyCode == menuOpenKey)
            {
                // The assistant menu can be toggled only while an assistant is active.
                if(isActive == true)
                {
                    assistantMenu.Visible = !assistantMenu.Visible;
                } else
                {
                    UI.ShowSubtitle("~r~Cannot open Assistant Menu if you do not have an active assistant.", 1500);
                }
            }
            if(e.KeyCode == hirePedStart)
            {
                if(isActive == false)
                {
                    Random rd = new Random();
                    // Next(1, 3) excludes its upper bound, so rand is 1 or 2: an offer or a
                    // refusal.
                    var rand = rd.Next(1, 3);
                    switch(rand)
                    {
                        case 1:
                            // The closest ped within 10 units is stored in assistant before the
                            // player confirms; if none is found, no offer is made and
                            // streetBuyActive stays unchanged.
                            assistant = World.GetClosestPed(Game.Player.Character.Position, 10.0f);
                            if (assistant == null)
                            {
                                break;
                            }
                            UI.Notify("This ped (~g~" + assistant.Gender + "~w~) can be hired as an assistant for $5000");
                            UI.Notify("Hire Assistant? (Y/N)");
                            streetBuyActive = true;
                            break;

                        case 2:
                            UI.Notify("This ped does not want to be an assistant.");
                            isActive = false;
                            break;

                    }
                }
            }
            // Y or N is read in a later key event once an offer is pending; Y activates the
            // assistant and deducts 5000, N clears the offer.
            if(streetBuyActive)
            {
                if (e.KeyCode == Keys.Y)
                {
                    isActive = true;
                    UI.Notify("Assistant ~g~successfully ~w~hired.");
                    Game.Player.Money = Game.Player.Money - 5000;
                    streetBuyActive = false;
                } else if(e.KeyCode == Keys.N)
                {
                    UI.Notify("You have decided not to hire the assistant.");
                    isActive = false;
                    streetBuyActive = false;
                }

            }
        }

        /// <summary>
        /// Subscribed in the constructor but does nothing.
        /// </summary>
        void OnKeyUp(object sender, KeyEventArgs e)
        {

        }





        //MAIN TICK EVENT 
        //USES UPDATE CODE (CONSTANTLY LOOPS, HEARTBEAT OF THE PROGRAM)
        void OnTick(object sender, EventArgs e)
        {
            // Draws the menus and handles their input on every tick.
            menuPool.ProcessMenus();




            if(isJustLoaded == true)
            {
                UI.Notify("Welcome To Merryweather's Personal Assistants");
                // Pauses the script for 1500 ms after the welcome message on the first tick only.
                Script.Wait(1500);
                isJustLoaded = false;
            }



            // Draws a yellow cone of scale 1 at the hire point every tick; direction and rotation
            // are zero vectors.
            World.DrawMarker(MarkerType.UpsideDownCone, new Vector3(-434.09f, -1723.7f, 18.4f), new Vector3(), new Vector3(), new Vector3(1.0f, 1.0f, 1.0f), System.Drawing.Color.Yellow);

            float distance = World.GetDistance(Game.Player.Character.Position, new Vector3(-434.09f, -1723.7f, 18.4f));
            // Shows a subtitle within 4 units of the hire point: a refusal if an assistant exists,
            // otherwise the hire prompt.
            if (distance <= 4f)
            {
                if (isActive)
                {
                    UI.ShowSubtitle("~r~You cannot hire more than one assistant.");
                }
                else
                {
                    UI.ShowSubtitle("Press ~o~E~w~ to hire a new Assistant");
                }
            }



            if (isActive)
            {
                // Gives the pistol with 9999 ammo and puts the assistant in the player's
                // relationship group again on every tick.
                assistant.Weapons.Give(WeaponHash.SNSPistol, 9999, true, true);
                assistant.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                // Clearing isActive stops all per-tick logic from the next tick; the rest of this
                // tick still runs.
                if (assistant.IsDead == true)
                {
                    UI.Notify("Your Personal Assistant Has Died...");
                    isActive = false;
                }

                // Reissues a GoTo to a point 2 units ahead of the player on each tick, except
                // during the food animation or while the player is in a vehicle.
                if (waiting == false && Game.Player.Character.IsInVehicle() == false)
                {
                    assistant.Task.GoTo(Game.Player.Character.GetOffsetInWorldCoords(new Vector3(0.0f, 2.0f, 0.0f)), true);
                    assistant.AlwaysKeepTask = true;

                }

                // Asks the assistant to enter the player's current vehicle as passenger on every
                // tick the player is in one.
                if (Game.Player.Character.IsInVehicle() == true)
                {
                    assistant.Task.EnterVehicle(Game.Player.Character.CurrentVehicle, VehicleSeat.Passenger);
                }

                // Deducts 75 only on a tick where Game.GameTime is exactly 1100000.
                if(Game.GameTime == 1100000)
                {
                    Game.Player.Money = Game.Player.Money - 75;
                    UI.Notify("You paid your assistant a daily dee of $75");
                }

                if(isShooting)
                {
                    // Collects peds within 100 units of the assistant while isShooting is true.
                    Ped[] nearbyPeds = World.GetNearbyPeds(assistant, 100.0f);
                }
            }
        }
    }
}
