// Stand-in for NativeUI: a small working replacement for the menus PersonalAssistant.Main uses, worked by the game's keys and printed as text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);
    public delegate void ListChangedEvent(UIMenu sender, UIMenuListItem listItem, int newIndex);

    public class UIResRectangle
    {
    }

    public class UIMenuItem
    {
        public string Text;

        /// <summary>
        /// The description is dropped here; NativeUI shows it while the item is highlighted.
        /// </summary>
        public UIMenuItem(string text, string description)
        {
            Text = text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class UIMenuListItem : UIMenuItem
    {
        public List<object> Items;
        public int Index;

        public UIMenuListItem(string text, List<object> items, int index) : base(text, "")
        {
            Items = items;
            Index = index;
        }

        public override string ToString()
        {
            return Text + " < " + Items[Index] + " >";
        }
    }

    public class MenuPool
    {
        List<UIMenu> menus = new List<UIMenu>();

        public void Add(UIMenu menu)
        {
            menus.Add(menu);
        }

        public void ProcessMenus()
        {
            foreach (var menu in menus)
            {
                menu.Process();
            }
        }
    }

    public class UIMenu
    {
        string title, subtitle, shown;
        List<UIMenuItem> items = new List<UIMenuItem>();
        int index;
        public bool Visible;
        public event ItemSelectEvent OnItemSelect;
        public event ListChangedEvent OnListChange;

        public UIMenu(string title, string subtitle) : this(title, subtitle, new Point())
        {
        }

        /// <summary>
        /// The offset is ignored; NativeUI draws the menu moved by it.
        /// </summary>
        public UIMenu(string title, string subtitle, Point offset)
        {
            this.title = title;
            this.subtitle = subtitle;
        }

        public void AddItem(UIMenuItem item)
        {
            items.Add(item);
        }

        public void RefreshIndex()
        {
            index = 0;
        }

        /// <summary>
        /// Does nothing here; NativeUI draws the given rectangle as the banner.
        /// </summary>
        public void SetBannerType(UIResRectangle rectangle)
        {
        }

        // Works this frame's key, then prints the menu when it opens or changes.
        internal void Process()
        {
            if (Visible)
            {
                var list = items[index] as UIMenuListItem;
                if (Game.Key == Keys.Up || Game.Key == Keys.Down)
                {
                    index = (index + (Game.Key == Keys.Up ? items.Count - 1 : 1)) % items.Count;
                }
                else if (list != null && (Game.Key == Keys.Left || Game.Key == Keys.Right))
                {
                    list.Index = (list.Index + (Game.Key == Keys.Left ? list.Items.Count - 1 : 1)) % list.Items.Count;
                    OnListChange?.Invoke(this, list, list.Index);
                }
                else if (Game.Key == Keys.Enter)
                {
                    OnItemSelect?.Invoke(this, items[index], index);
                }
            }
            string text = Visible ? "[" + title + " | " + subtitle + "]" + string.Concat(items.Select((item, i) => Environment.NewLine + (i == index ? " > " : "   ") + item)) : null;
            if (text != null && text != shown)
            {
                Console.WriteLine(text);
            }
            shown = text;
        }
    }
}
