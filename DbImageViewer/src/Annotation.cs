/*
 * Annotations is a list of Annotation records, each holding a box position and size, colours,
 * border, font, text, free-form strings and state flags. Name lookups ignore case, and Add gives
 * an unnamed item the lowest unused numeric name. Selection and highlight are flags stored on each
 * item; the list helpers clear them all or report the last flagged item by scanning from the end.
 * Deleting only sets a flag through MarkForDelete and leaves the item in the list, so SelectNext
 * has to skip deleted, hidden and disabled items.
 */
using System;
    using System.Collections.Generic;
    using System.Drawing;

    namespace DbImageViewer
    {
        public class Annotations : List<Annotation>
        {
            /// <summary>
            /// Case-insensitive search that adds one to idx for every non-matching item it passes,
            /// so a caller starting idx at 0 gets the match's index back. For example, with names
            /// "A","b","C", searching "B" returns the second item and leaves idx at 1. With no
            /// match, idx grows by Count and the method returns null.
            /// </summary>
            public Annotation FindAnnotation(string name, ref int idx)
            {
                foreach (Annotation dannottest in this)
                {
                    if (name.ToUpper() == dannottest.Name.ToUpper())
                        return dannottest;
                    idx++;
                }
                return null;
            }
            /// <summary>
            /// Returns the first case-insensitive name match in list order, or null when there is
            /// none. A null or empty name returns null before any comparison is made.
            /// </summary>
            public Annotation FindAnnotation(string name)
            {
                if (name == null)
                    return null;
                if (name == "")
                    return null;
                List<Annotation> el = this.FindAll(delegate(Annotation dannottest)
                {
                    return (dannottest.Name.ToUpper() == name.ToUpper());
                });
                if (el.Count == 0)
                    return null;
                return el[0];
            }
            /// <summary>
            /// Hides List.Add rather than overriding it, so naming applies only to calls made
            /// through an Annotations-typed reference; AddRange, Insert or a call through a
            /// List&lt;Annotation&gt; reference store the item as given. Only an empty name is
            /// replaced, and an existing name is kept even if another item already uses it.
            /// </summary>
            public new void Add(Annotation item)
            {
                if (item.Name == "")
                    item.Name = NextName();

                base.Add(item);
            }
            /// <summary>
            /// Tries "1", "2", "3" and so on, and returns the first string no item uses as a name.
            /// With names "1" and "3" present it returns "2". Each try runs a full FindAnnotation
            /// scan.
            /// </summary>
            string NextName()
            {
                string s = "";
                int i = 1;
                while (true)
                {
                    s = i.ToString();
                    if (this.FindAnnotation(s) == null)
                        break;
                    i++;
                }
                return s;
            }
            /// <summary>
            /// Clears Selected on every item, including deleted or hidden ones.
            /// </summary>
            public void DeselectAnnotations()
            {
                foreach (Annotation ann in this)
                    ann.Selected = false;
            }
            /// <summary>
            /// Clears IsHighlighted only; the separate Highlight flag is left unchanged.
            /// </summary>
            public void UnHighlightAnnotations()
            {
                foreach (Annotation ann in this)
                    ann.IsHighlighted = false;
            }
            /// <summary>
            /// Clears all selection first, then selects the eligible item with the highest index,
            /// which is the most recently added one unless items were inserted elsewhere. If no
            /// item is undeleted, visible and enabled, the list ends with nothing selected.
            /// </summary>
            public void SelectNext()
            {
                if (Count == 0)
                    return;
                this.DeselectAnnotations();
                for (int idx = this.Count - 1; idx >= 0; idx--)
                {
                    Annotation a = base[idx];
                    if (!a.Deleted && a.Visible && a.Enabled)
                    {
                        a.Selected = true;
                        return;
                    }
                }
            }
            /// <summary>
            /// Scans from the end, so it returns the last selected item if several are set, and idx
            /// is its index. If none is selected, idx ends at -1 after the loop. On an empty list,
            /// idx is returned unchanged along with null.
            /// </summary>
            public Annotation GetSelected(ref int idx)
            {
                if (Count == 0) return null;

                idx = Count - 1;
                for (; idx >= 0; idx--)
                {
                    Annotation ann = base[idx];
                    if (ann.Selected)
                        return ann;
                }
                return null;
            }
            /// <summary>
            /// Works like GetSelected but tests IsHighlighted. For example, with three items where
            /// items 0 and 2 are highlighted, it returns item 2 and sets idx to 2.
            /// </summary>
            public Annotation GetHighlighted(ref int idx)
            {
                if (Count == 0) return null;

                idx = Count - 1;
                for (; idx >= 0; idx--)
                {
                    Annotation ann = base[idx];
                    if (ann.IsHighlighted)
                        return ann;
                }
                return null;
            }
        }
        /// <summary>
        /// Stores the data of a single annotation; every property except Deleted is a plain
        /// read-write wrapper over its field, with no checks on range or sign. Left, Top, Width and
        /// Height start as a 100 by 100 box at the origin.
        /// </summary>
        public class Annotation
        {
            private string m_name = "";
            private string m_tag = "";
            private int m_type = 1;
            private int m_backalpha = 100;
            private Color m_backcolor = Color.Lime;
            private Color m_bordercolor = Color.Black;
            private Color m_forecolor = Color.Black;
            private bool m_bordervisible = false;
            private int m_borderthickness = 1;
            private int m_transparency = 100;
            private int m_left = 0;
            private int m_top = 0;
            private int m_width = 100;
            private int m_height = 100;
            private bool m_visible = true;
            private bool m_enabled = true;
            private bool m_selected = false;
            private string m_text = "";
            /// <summary>
            /// Set only by MarkForDelete and exposed read-only, so once an item is marked nothing
            /// on this class can clear the mark.
            /// </summary>
            private bool m_deleted = false;
            private string m_date = "";
            private string m_time = "";
            private string m_userdata = "";
            private string m_fontname = "";
            private int m_fontsize = 20;
            /// <summary>
            /// Highlight and IsHighlighted are separate flags; the list helpers read and clear only
            /// IsHighlighted.
            /// </summary>
            private bool m_highlight = false;
            private bool m_ishighlighted = false;

            public int BackAlpha
            {
                get { return m_backalpha; }
                set { m_backalpha = value; }
            }
            public int BorderThickness
            {
                get { return m_borderthickness; }
                set { m_borderthickness = value; }
            }
            public bool IsHighlighted
            {
                get { return m_ishighlighted; }
                set { m_ishighlighted = value; }
            }
            public bool Highlight
            {
                get { return m_highlight; }
                set { m_highlight = value; }
            }
            public string FontName
            {
                get { return m_fontname; }
                set { m_fontname = value; }
            }
            public int FontSize
            {
                get { return m_fontsize; }
                set { m_fontsize = value; }
            }
            public string Date
            {
                get { return m_date; }
                set {m_date = value; }
            }
            public string Time
            {
                get { return m_time; }
                set { m_time = value; }
            }
            public string UserData
            {
                get { return m_userdata; }
                set { m_userdata = value; }
            }
            public bool Deleted
            {
                get { return m_deleted; }
            }
            public string Text
            {
                get { return m_text; }
                set { m_text = value; }
            }
            public bool Selected
            {
                get {return m_selected;}
                set { m_selected = value; }
            }


            public string Name
            {
                get { return m_name; }
                set { m_name = value; }
            }
            public string Tag
            {
                get { return m_tag; }
                set { m_tag = value; }
            }
            public int Type
            {
                get { return m_type; }
                set { m_type = value; }
            }
            public Color BackColor
            {
                get { return m_backcolor; }
                set { m_backcolor = value; }
            }
            public bool BorderVisible
            {
                get { return m_bordervisible; }
                set { m_bordervisible = value; }
            }
            public Color ForeColor
            {
                get { return m_forecolor; }
                set { m_forecolor = value; }
            }
            public Color BorderColor
            {
                get { return m_bordercolor; }
                set { m_bordercolor = value; }
            }
            public int Transparency
            {
                get { return m_transparency; }
                set { m_transparency = value; }
            }
            public int Left
            {
                get { return m_left; }
                set { m_left = value; }
            }
            public int Top
            {
                get { return m_top; }
                set { m_top = value; }
            }
            public int Width
            {
                get { return m_width; }
                set { m_width = value; }
            }
            public int Height
            {
                get { return m_height; }
                set { m_height = value; }
            }
            public bool Visible
            {
                get { return m_visible; }
                set { m_visible = value; }
            }
            public bool Enabled
            {
                get { return m_enabled; }
                set { m_enabled = value; }
            }
            /// <summary>
            /// Copies every field except m_deleted, so the copy is never marked deleted. It also
            /// keeps Name and Selected, so adding the copy to the same list gives two items with
            /// the same name, because Add renames only empty names, and both items selected. Color
            /// values are structs and are copied by value.
            /// </summary>
            public Annotation Copy()
            {
                return new Annotation
                {
                    Name = this.m_name,
                    Tag = this.m_tag,
                    Type = this.m_type,
                    BackAlpha = this.m_backalpha,
                    BackColor = this.m_backcolor,
                    BorderColor = this.m_bordercolor,
                    ForeColor = this.m_forecolor,
                    BorderVisible = this.m_bordervisible,
                    BorderThickness = this.m_borderthickness,
                    Transparency = this.m_transparency,
                    Left = this.m_left,
                    Top = this.m_top,
                    Width = this.m_width,
                    Height = this.m_height,
                    Visible = this.m_visible,
                    Enabled = this.m_enabled,
                    Selected = this.m_selected,
                    Text = this.m_text,
                    Date = this.m_date,
                    Time = this.m_time,
                    UserData = this.m_userdata,
                    FontName = this.m_fontname,
                    FontSize = this.m_fontsize,
                    IsHighlighted = this.m_ishighlighted,
                    Highlight = this.m_highlight,
                };
            }
            /// <summary>
            /// Hides the item from SelectNext but does not remove it from any list; name lookups,
            /// GetSelected and GetHighlighted still find it.
            /// </summary>
            public void MarkForDelete()
            {
                m_deleted = true;
            }
        }
    }
