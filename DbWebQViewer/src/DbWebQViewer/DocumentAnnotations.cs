using System;
using DbImageViewer;
using DbWebQCommon;
using System.Collections.Generic;

namespace DbWebQViewer
{
    /// <summary>
    /// Stores nested annotation data (see Classes.Definitions.DocumentAnnotation).
    /// </summary>
    public class DocumentAnnotations
    {
        #region Public properties

        /// <summary>
        /// Exposes the member variable m_annotations as a public property.
        /// </summary>
        public List<DocumentAnnotation> Annotations
        {
            get
            {
                return m_annotations;
            }
            set
            {
                m_annotations = value;
            }
        }
        #endregion

        #region Private number handling helper functions

        /// <summary>
        /// Function to convert BGR integer color to RGB integer color values.
        /// </summary>
        /// <param name="x">Input color as BGR integer.</param>
        public static int BGR2RGB(int x)
        {
            // Swaps the low and high bytes and keeps the middle byte; anything above 24 bits is
            // dropped. Example: 0x123456 becomes 0x563412, and 0x0000FF becomes 0xFF0000.
            return (x & 0xff) << 16
                 |   x & 0xff00
                 | (x & 0xff0000) >> 16;
        }

        /// <summary>
        /// Convert an ARGB color to an integer
        /// </summary>
        public static int ARGB2BGRValue(System.Drawing.Color objrgb)
        {
            // Packs R into the low byte and B into the third byte; alpha is lost. Example: R=0x12,
            // G=0x34, B=0x56 gives 0x563412 (5649426).
            int val = objrgb.R + (objrgb.G * 256) + (objrgb.B * 65536);
            return val;
        }

        /// <summary>
        /// Convert a point in integer format to a point in Color format.
        /// </summary>
        private System.Drawing.Color BGR2ARGBColor(int nbgr)
        {

            // The inverse of ARGB2BGRValue. Bits above the low 24 are masked off and alpha is
            // always 255. Example: 0x563412 gives R=0x12, G=0x34, B=0x56.
            int blue = (nbgr & 0xff0000) / 0x10000;
            int green = (nbgr & 0x00ff00) / 0x100;
            int red = (nbgr & 0x0000ff);
            return System.Drawing.Color.FromArgb(0xff, red, green, blue);
        }

        #endregion

        #region Public procedures

        /// <summary>
        /// Creates an annotations list of just the annotations of the specified page.
        /// </summary>
        /// <param name="annotations">Connector to annotations list to apply to the current image.</param>
        /// <param name="pageidx">Index of page to load annotations for.</param>
        public void FilterAnnotations(List<Annotation> annotations, int pageidx)
        {
            // The caller's list is emptied first and then refilled with the same Annotation
            // instances held here, so edits made through it change the stored annotations.
            annotations.Clear();

            foreach (DocumentAnnotation objannot in m_annotations)
            {
                // Annotations marked deleted are kept in m_annotations but never shown.
                if (objannot.IsDeleted == false && objannot.PageIdx == pageidx)
                {
                    annotations.Add((Annotation)objannot.GraphicalData);
                }
            }
        }
        
        /// <summary>
        /// Loads annotations when given in a single string.
        /// </summary>
        /// <param name="data">Data to load in the form f:vv\n where f is the field name and vv is the value.</param>
        public void LoadAnnotations(string data)
        {
            // Records are separated by form feeds. Inside a record, lines are separated by
            // newlines and each line is "name:value".
            string[] annots = data.Split('\f');

            int val = 0;
            // pg counts every record from 1, including records that are later dropped, and becomes
            // the annotation Name. The numbering therefore follows record position, not the count
            // kept.
            int pg = 1;

            // Loading replaces any annotations already held.
            m_annotations.Clear();

            foreach (string k in annots)
            {
                DocumentAnnotation objannot = new DocumentAnnotation();
                // Each record starts as a highlighted label. A TYPE line overrides the type.
                objannot.GraphicalData = new DbImageViewer.Annotation();
                ((Annotation)objannot.GraphicalData).Type = (int)uctlImageViewer.AnnotationEnum.NOTE;
                ((Annotation)objannot.GraphicalData).Highlight = true;
                ((Annotation)objannot.GraphicalData).Name = pg.ToString();
                
                string[] lines = k.Split('\n');


                foreach (string j in lines)
                {
                    string name = "", value = "" ;
                    // Trimming removes a trailing carriage return, so lines ending in CR LF parse
                    // the same as lines ending in LF.
                    string line = j.Trim();
                    if (DbArchiveLib.Common.Split(line, ref name, ref value, ':') == false)
                        continue;

                    // Field names are compared in upper case. Unknown fields are ignored, and a
                    // field repeated within a record keeps its last value.
                    if (name.ToUpper() == "ARCH_USER")
                        ((Annotation)objannot.GraphicalData).UserData = value;
                    else if (name.ToUpper() == "ARCH_DATE")
                    {
                        ((Annotation)objannot.GraphicalData).Date = value;
                        objannot.Date = value;
                    }
                    else if (name.ToUpper() == "TYPE")
                    {
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).Type = val;
                    }
                    else if (name.ToUpper() == "VALUE")
                    {
                        ((Annotation)objannot.GraphicalData).Text = Decode(value);
                    }
                    else if (name.ToUpper() == "XPOS")
                    {
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).Left = val;
                    }
                    else if (name.ToUpper() == "YPOS")
                    {
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).Top = val;
                    }
                    else if (name.ToUpper() == "WIDTH")
                    {
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).Width = val;
                    }
                    else if (name.ToUpper() == "HEIGHT")
                    {
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).Height = val;
                    }
                    else if (name.ToUpper() == "BACK_COLOUR")
                    {
                        // Colours are stored as BGR integers, so they pass through BGR2ARGBColor
                        // rather than Color.FromArgb directly.
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).BackColor = BGR2ARGBColor(val);
                    }
                    else if (name.ToUpper() == "FORE_COLOUR")
                    {
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).ForeColor = BGR2ARGBColor(val);
                    }
                    else if (name.ToUpper() == "TIME")
                    {
                        ((Annotation)objannot.GraphicalData).Time = Common.TimeSecsSinceMidnightToLocale(value);
                        objannot.Time = value;
                    }
                    else if (name.ToUpper() == "FONT_NAME")
                        ((Annotation)objannot.GraphicalData).FontName = value;
                    else if (name.ToUpper() == "FONT_SIZE")
                    {
                        if (Int32.TryParse(value, out val))
                            ((Annotation)objannot.GraphicalData).FontSize = val;
                    }
                    else if (name.ToUpper() == "PG_NO")
                    {
                        if (Int32.TryParse(value, out val))
                            objannot.PageIdx = val;
                    }
                    else
                        continue;

                }
                // Only records whose PageIdx ends up above zero are kept. A record with no
                // positive PG_NO, such as an empty record after a trailing form feed, is
                // discarded.
                if (objannot.PageIdx > 0)
                    m_annotations.Add(objannot);

                pg++;
            }
        }

        /// <summary>
        /// Simple special character escape function, replacing \n and \r with linebreak and carriage return.
        /// </summary>
        /// <param name="strin">Input string</param>
        /// <returns>String with escape sequences substituted.</returns>
        private string Decode(string strin)
        {
            string strout = "";

            // Turns the two-character sequences backslash-n and backslash-r in a VALUE field into
            // real newline and carriage-return characters.
            strout = strin.Replace("\\n", "\n");
            strout = strout.Replace("\\r", "\r");

            return strout;
        }

        /// <summary>
        /// Function to find a DocumentAnnotation object from the graphical data.
        /// </summary>
        /// <param name="objannot">Graphical data to find the nested annotation from.</param>
        /// <returns>Populated nested annotation object or null if not found.</returns>
        public DocumentAnnotation FindByGraphicalData(Annotation objannot)
        {
            foreach (DocumentAnnotation a in m_annotations)
            {
                // Returns the first annotation whose GraphicalData compares equal with ==, or null
                // when none does.
                if (a.GraphicalData != null && a.GraphicalData == objannot)
                {
                    return a;
                }
            }

            return null;
        }
        #endregion

        #region Private variables (class member data)

        /// <summary>
        /// List of annotations.
        /// </summary>
        private List<DocumentAnnotation> m_annotations = new List<DocumentAnnotation>();

        #endregion
    }
}
