using System ;


namespace DbWebQCommon
{
    /// <summary>
    /// Class to hold the settings provided in the .ini file.
    /// </summary>
    public class DbIniSettings
    {
        #region Public properties

        #region Public properties - exposing private variables as public properties

        /// <summary>
        /// Every setter also raises its matching "set" flag. Assigning any value, even the default,
        /// therefore makes GetDataApplied return true.
        /// </summary>
        public bool AdobeShowToolbar
        {
            get
            {
                return m_adobeshowtoolbar ;
            }
            set
            {
                m_adobeshowtoolbar = value ;
                m_badobeshowtoolbarset = true ;
            }
        }
        /// <summary>
        /// Default "fitpage". Read from the PDFOPENMODE key and stored without checking.
        /// </summary>
        public string PDFOpenMode
        {
            get
            {
                return m_pdfopenmode ;
            }
            set
            {
                m_pdfopenmode = value ;
                m_bpdfopenmodeset = true ;
            }
        }
        /// <summary>
        /// Default "fitwidth". Read from the VIEWOPENMODE key and stored without checking.
        /// </summary>
        public string ViewOpenMode
        {
            get
            {
                return m_viewopenmode ;
            }
            set
            {
                m_viewopenmode = value ;
                m_bviewopenmodeset = true ;
            }
        }

        public string HTMLCharSet
        {
            get
            {
                return m_htmlcharset ;
            }
            set
            {
                m_htmlcharset = value ;
                m_bhtmlcharsetset = true ;
            }
        }

        public bool EmailToPDF
        {
            get
            {
                return m_emailtopdf ;
            }
            set
            {
                m_emailtopdf = value ;
                m_bemailtopdfset = true ;
            }
        }

        public bool OldFaxClient
        {
            get
            {
                return m_oldfaxclient ;
            }
            set
            {
                m_oldfaxclient = value ;
                m_boldfaxclientset = true ;
            }
        }

        public bool ViewDuplex
        {
            get
            {
                return m_viewduplex ;
            }
            set
            {
                m_viewduplex = value ;
                m_bviewduplexset = true ;
            }
        }

        public bool DeletePostFax
        {
            get
            {
                return m_deletepostfax ;
            }
            set
            {
                m_deletepostfax = value ;
                m_bdeletepostfaxset = true ;
            }
        }

        public bool DeletePostEmail
        {
            get
            {
                return m_deletepostemail ;
            }
            set
            {
                m_deletepostemail = value ;
                m_bdeletepostemailset = true ;
            }
        }

        /// <summary>
        /// Read from the key TIFMULTI.DLL, not from a key named after this property.
        /// </summary>
        public bool UseTifMulti
        {
            get
            {
                return m_usetifmulti ;
            }
            set
            {
                m_usetifmulti = value ;
                m_busetifmultiset = true ;
            }
        }

        public bool LinksEnabled
        {
            get
            {
                return m_linksenabled ;
            }
            set
            {
                m_linksenabled = value ;
                m_blinksenabledset = true ;
            }
        }

        public bool EmailEnabled
        {
            get
            {
                return m_emailenabled ;
            }
            set
            {
                m_emailenabled = value ;
                m_bemailenabledset = true ;
            }
        }
        public bool EmailLookupEnabled
        {
            get
            {
                return m_emaillookupenabled ;
            }
            set
            {
                m_emaillookupenabled = value ;
                m_bemaillookupenabledset = true ;
            }
        }
        public string EmailType
        {
            get
            {
                return m_emailtype ;
            }
            set
            {
                m_emailtype = value ;
                m_bemailtypeset = true ;
            }
        }
        public bool EmailMultiPageTiffs
        {
            get
            {
                return m_emailmultipagetiffs ;
            }
            set
            {
                m_emailmultipagetiffs = value ;
                m_bemailmultipagetiffsset = true ;
            }
        }
        public bool FaxEnabled
        {
            get
            {
                return m_faxenabled ;
            }
            set
            {
                m_faxenabled = value ;
                m_bfaxenabledset = true ;
            }
        }
        public bool FaxLookupEnabled
        {
            get
            {
                return m_faxlookupenabled ;
            }
            set
            {
                m_faxlookupenabled = value ;
                m_bfaxlookupenabledset = true ;
            }
        }
        public string FaxType
        {
            get
            {
                return m_faxtype ;
            }
            set
            {
                m_faxtype = value ;
                m_bfaxtypeset = true ;
            }
        }
        public bool PrintEnabled
        {
            get
            {
                return m_printenabled ;
            }
            set
            {
                m_printenabled = value ;
                m_bprintenabledset = true ;
            }
        }
        public string PrintImageType
        {
            get
            {
                return m_printimagetype ;
            }
            set
            {
                m_printimagetype = value ;
                m_bprintimagetypeset = true ;
            }
        }
        public string PrintImagePrinter
        {
            get
            {
                return m_printimageprinter ;
            }
            set
            {
                m_printimageprinter = value ;
                m_bprintimageprinterset = true ;
            }
        }
        public bool AnnotationHeader
        {
            get
            {
                return m_annotationheader ;
            }
            set
            {
                m_annotationheader = value ;
                m_bannotationheaderset = true ;
            }
        }
        public bool AnnotationsDisplay
        {
            get
            {
                return m_annotationsdisplay ;
            }
            set
            {
                m_annotationsdisplay = value ;
                m_bannotationsdisplayset = true ;
            }
        }
        /// <summary>
        /// Read from the key ANNOTATIONGRAPHICAL, which lacks the S of this property name.
        /// </summary>
        public bool AnnotationsGraphical
        {
            get
            {
                return m_annotationsgraphical ;
            }
            set
            {
                m_annotationsgraphical = value ;
                m_bannotationsgraphicalset = true ;
            }
        }
        public bool AnnotationsPrint
        {
            get
            {
                return m_annotationsprint ;
            }
            set
            {
                m_annotationsprint = value ;
                m_bannotationsprintset = true ;
            }
        }

        /// <summary>
        /// Default 20. Any integer is accepted, including zero and negatives; no range is applied
        /// here or in GetData.
        /// </summary>
        public int AnnotationsFontSize
        {
            get
            {
                return m_annotationsfontsize ;
            }
            set
            {
                m_annotationsfontsize = value ;
                m_bannotationsfontsizeset = true ;
            }
        }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Function to determine whether valid set settings have been provided.
        /// </summary>
        public bool GetDataApplied()
        {
            // True when at least one setting has been supplied, either through GetData with a
            // value that parsed or through a property setter. Flags are never cleared, so once
            // true this stays true for the life of the object.
            if(
                m_bemailenabledset == false &&
                m_bemaillookupenabledset == false &&
                m_bemailtypeset == false &&
                m_bemailmultipagetiffsset == false &&
                m_bemailtopdfset == false &&
                m_bfaxenabledset == false &&
                m_bfaxlookupenabledset == false &&
                m_bfaxtypeset == false &&
                m_bprintenabledset == false &&
                m_bprintimagetypeset == false &&
                m_bprintimageprinterset == false &&
                m_bannotationheaderset == false && 
                m_bannotationsdisplayset == false &&
                m_bannotationsgraphicalset == false &&
                m_bannotationsprintset == false &&
                m_bannotationsfontsizeset == false &&
                m_blinksenabledset == false &&
                m_busetifmultiset == false &&
                m_bdeletepostemailset == false &&
                m_bdeletepostfaxset == false &&
                m_bviewduplexset == false &&
                m_boldfaxclientset == false &&
                m_bhtmlcharsetset == false &&
                m_bviewopenmodeset == false &&
                m_bpdfopenmodeset == false &&
                m_badobeshowtoolbarset == false)
                return false ;
            else return true ;
        }

        /// <summary>
        /// This procedure reads the overridable settings from an ini file returning the complete data set in each m_ class variable. 
        /// Use a param array as data source
        /// </summary>
        /// <param name="arrdata">Array of settings data from the database read function.</param>
        public bool GetData(string[] arrdata)
        {
            // A null array returns false and leaves every field and flag unchanged.
            if (arrdata == null) return false;
            
            bool bdata;
            // One two-slot buffer is reused for every entry. Both slots are emptied before each
            // split so nothing from the previous entry carries over.
            string[] splitdata = new string[2];
            bdata = false;
                
            // For each setting in array extract the data into linked variable.
            foreach(string s in arrdata)
            {
                splitdata[0] = "";
                splitdata[1] = "";
                // Entries that Common.Split rejects are skipped without affecting anything.
                bdata = DbArchiveLib.Common.Split(s,ref splitdata[0],ref splitdata[1],'=');
                if(bdata == false)
                    continue;

                string setting = splitdata[0] ;
                string setvalue = splitdata[1] ;

                // Keys are compared in upper case, so "EmailEnabled" and "EMAILENABLED" match.
                // When a key appears twice, the later entry wins. Unknown keys are ignored.
                if(setting.ToUpper() == "EMAILENABLED")
                {
                    // Boolean settings use Boolean.TryParse. Only "true" or "false" in any letter
                    // case are accepted; "1" or "yes" leave the flag unset and the value as it was.
                    if (TryParse(setvalue, ref m_emailenabled)) m_bemailenabledset = true;
                }
                else if(setting.ToUpper() == "EMAILLOOKUPENABLED")
                {
                    if (TryParse(setvalue, ref m_emaillookupenabled)) m_bemaillookupenabledset = true;
                }
                else if(setting.ToUpper() == "EMAILTYPE")
                {
                    // String settings are taken as given, including an empty value, and always
                    // mark the setting as supplied.
                    m_emailtype = setvalue ;
                    m_bemailtypeset = true ;
                }
                            
                else if(setting.ToUpper() == "EMAILTOPDF")
                {
                    if (TryParse(setvalue, ref m_emailtopdf)) m_bemailtopdfset = true;
                }
                else if(setting.ToUpper() == "FAXENABLED")
                {
                    if (TryParse(setvalue, ref m_faxenabled)) m_bfaxenabledset = true;
                }
                else if(setting.ToUpper() == "FAXLOOKUPENABLED")
                {
                    if (TryParse(setvalue, ref m_faxlookupenabled)) m_bfaxlookupenabledset = true;
                }
                else if(setting.ToUpper() == "FAXTYPE")
                {
                    m_faxtype = setvalue ;
                    m_bfaxtypeset = true ;
                }
                else if(setting.ToUpper() == "PRINTENABLED")
                {
                    if (TryParse(setvalue, ref m_printenabled)) m_bprintenabledset = true;
                }
                else if(setting.ToUpper() == "PRINTIMAGETYPE")
                {
                    m_printimagetype = setvalue ;
                    m_bprintimagetypeset = true ;
                }
                else if(setting.ToUpper() == "PRINTIMAGEPRINTER")
                {
                    m_printimageprinter = setvalue ;
                    m_bprintimageprinterset = true ;
                }
                else if(setting.ToUpper() == "EMAILMULTIPAGETIFFS")
                {
                    if (TryParse(setvalue, ref m_emailmultipagetiffs)) m_bemailmultipagetiffsset = true;
                }
                else if(setting.ToUpper() == "ANNOTATIONHEADER")
                {
                    if (TryParse(setvalue, ref m_annotationheader)) m_bannotationheaderset = true;
                }
                else if(setting.ToUpper() == "ANNOTATIONSDISPLAY")
                {
                    if (TryParse(setvalue, ref m_annotationsdisplay)) m_bannotationsdisplayset = true;
                }
                else if(setting.ToUpper() == "ANNOTATIONGRAPHICAL")
                {
                    // The key is singular (ANNOTATIONGRAPHICAL) while the field and property use
                    // the plural.
                    if (TryParse(setvalue, ref m_annotationsgraphical)) m_bannotationsgraphicalset = true;
                }
                else if(setting.ToUpper() == "ANNOTATIONSPRINT")
                {
                    if (TryParse(setvalue, ref m_annotationsprint)) m_bannotationsprintset = true;
                }
                else if(setting.ToUpper() == "LINKSENABLED")
                {
                    if (TryParse(setvalue, ref m_linksenabled)) m_blinksenabledset = true;
                }
                else if(setting.ToUpper() == "ANNOTATIONSFONTSIZE")
                {
                    // The flag and value are set only when the value parses as a 32-bit integer;
                    // "12.5" or an empty value does not count.
                    if (TryParse(setvalue, ref m_annotationsfontsize)) m_bannotationsfontsizeset = true;
                }
                else if(setting.ToUpper() == "TIFMULTI.DLL")
                {
                    // The key includes the ".DLL" suffix and is matched literally.
                    if (TryParse(setvalue, ref m_usetifmulti)) m_busetifmultiset = true;
                }
                else if(setting.ToUpper() == "DELETEPOSTEMAIL")
                {
                    if (TryParse(setvalue, ref m_deletepostemail)) m_bdeletepostemailset = true;
                }
                else if(setting.ToUpper() == "DELETEPOSTFAX")
                {
                    if (TryParse(setvalue, ref m_deletepostfax)) m_bdeletepostfaxset = true;
                }
                else if(setting.ToUpper() == "VIEWDUPLEX")
                {
                    if (TryParse(setvalue, ref m_viewduplex)) m_bviewduplexset = true;
                }
                else if(setting.ToUpper() == "OLDFAXCLIENT")
                {
                    if (TryParse(setvalue, ref m_oldfaxclient)) m_boldfaxclientset = true;
                }
                else if(setting.ToUpper() == "HTMLCHARSET")
                {
                    m_htmlcharset = setvalue ;
                    m_bhtmlcharsetset = true ;
                }
                else if(setting.ToUpper() == "VIEWOPENMODE")
                {
                    m_viewopenmode = setvalue ;
                    m_bviewopenmodeset = true ;
                }
                else if(setting.ToUpper() == "PDFOPENMODE")
                {
                    m_pdfopenmode = setvalue ;
                    m_bpdfopenmodeset = true ;
                }
                else if(setting.ToUpper() == "ADOBESHOWTOOLBAR")
                {
                    if (TryParse(setvalue, ref m_adobeshowtoolbar)) m_badobeshowtoolbarset = true;
                }
                else
                    continue ;
            }

            // GetDataApplied looks at all flags, not just those set by this call. A call with no
            // usable entries still returns true if an earlier call or a setter supplied one.
            if(GetDataApplied() == false) return false ;
            return true ;
        }
        #endregion

        /// <summary>
        /// Stores a value that parses into field; one that doesn't leaves the field as it was.
        /// </summary>
        private static bool TryParse(string value, ref bool field)
        {
            bool parsed;
            if (!Boolean.TryParse(value, out parsed)) return false;
            field = parsed;
            return true;
        }

        private static bool TryParse(string value, ref int field)
        {
            int parsed;
            if (!Int32.TryParse(value, out parsed)) return false;
            field = parsed;
            return true;
        }

        #region Private variables (class member data)

        /// <summary>
        /// Email function enabled or disabled. Default true.
        /// </summary>
        private bool m_emailenabled = true ;

        /// <summary>
        /// Email lookup enabled or disabled. Default true.
        /// </summary>
        private bool m_emaillookupenabled = true;

        /// <summary>
        /// Type of email client to use. Default client.
        /// </summary>
        private string m_emailtype = "client" ;

        /// <summary>
        /// Whether to email as multiple page TIFFs. Default false.
        /// </summary>
        private bool m_emailmultipagetiffs = false;

        /// <summary>
        /// Fax function enabled or disabled. Default true.
        /// </summary>
        private bool m_faxenabled = true ;

        /// <summary>
        /// Fax lookup enabled or disabled. Default true.
        /// </summary>
        private bool m_faxlookupenabled = true;

        /// <summary>
        /// Type of fax client to use. Default client.
        /// </summary>
        private string m_faxtype = "client" ;

        /// <summary>
        /// Print function enabled or disabled. Default true.
        /// </summary>
        private bool m_printenabled = true ;

        /// <summary>
        /// Type of print client to use. Default client.
        /// </summary>
        private string m_printimagetype = "client" ;

        /// <summary>
        /// Printer to use when printing. Default is system default printer.
        /// </summary>
        private string m_printimageprinter = "" ;

        /// <summary>
        /// Whether to prompt to save changes to the annotations. Default true.
        /// </summary>
        private bool m_annotationheader = true ;

        /// <summary>
        /// Whether to display all annotations, hiding when unused. Default true.
        /// </summary>
        private bool m_annotationsdisplay = true ;

        /// <summary>
        /// Whether to display annotations as graphical lozenges. Default true.
        /// </summary>
        private bool m_annotationsgraphical = true ;
        /// <summary>
        /// Whether to generate annotations in the outbound files (email, fax, print). Default false.
        /// </summary>
        private bool m_annotationsprint = false ;

        /// <summary>
        /// Font size of annotations.Default 20.
        /// </summary>
        private int m_annotationsfontsize = 20;
        
        /// <summary>
        /// Whether to enable the jump links between pages or remote documents.
        /// </summary>
        private bool m_linksenabled = true ;

        /// <summary>
        /// Whether to use the Tiffmulti.dll for displaying TIFF images. Default false.
        /// </summary>
        private bool m_usetifmulti = false ;

        /// <summary>
        /// Whether to delete the email composition folder after sending. Default true.
        /// </summary>
        private bool m_deletepostemail = true ;
        /// <summary>
        /// Whether to delete the fax composition folder after sending. Default true.
        /// </summary>
        private bool m_deletepostfax = true ;

        /// <summary>
        /// Whether the image viewer is duplexed with the HTML viewers.
        /// </summary>
        private bool m_viewduplex = false ;

        /// <summary>
        /// Whether to send email as pdf or as page images.
        /// </summary>
        private bool m_emailtopdf = false;

        /// <summary>
        /// Character set for HTML viewer to use. Could be a special one for the content, or use the one of the
        /// client computer.
        /// </summary>
        private string m_htmlcharset = "default";

        /// <summary>
        /// Whether to use the older version of the fax client (for legacy implementations only).
        /// </summary>
        private bool m_oldfaxclient = false;

        /// <summary>
        /// Default view mode when VIEWOPENMODE is not supplied.
        /// </summary>
        private string m_viewopenmode = "fitwidth" ;

        /// <summary>
        /// Default PDF open mode when PDFOPENMODE is not supplied.
        /// </summary>
        private string m_pdfopenmode = "fitpage" ;

        /// <summary>
        /// Default for ADOBESHOWTOOLBAR when not supplied.
        /// </summary>
        private bool m_adobeshowtoolbar = false;
        
        #endregion

        #region Private variables (class member data - flags)

        /// <summary>
        /// Whether or not the m_emailenabled member variable has been specified in the ini file.
        /// </summary>
        private bool m_bemailenabledset = false ;

        /// <summary>
        /// Whether or not the m_emaillookupenabled member variable has been specified in the ini file.
        /// </summary>
        private bool m_bemaillookupenabledset = false ;

        /// <summary>
        /// Whether or not the m_emailtype member variable has been specified in the ini file.
        /// </summary>
        private bool m_bemailtypeset = false ;

        /// <summary>
        /// Whether or not the m_emailmultipagetiffs member variable has been specified in the ini file.
        /// </summary>
        private bool m_bemailmultipagetiffsset = false ;

        /// <summary>
        /// Whether or not the m_faxenabled member variable has been specified in the ini file.
        /// </summary>
        private bool m_bfaxenabledset = false ;

        /// <summary>
        /// Whether or not the m_faxlookupenabled member variable has been specified in the ini file.
        /// </summary>
        private bool m_bfaxlookupenabledset = false ;

        /// <summary>
        /// Whether or not the m_faxtype member variable has been specified in the ini file.
        /// </summary>
        private bool m_bfaxtypeset = false ;

        /// <summary>
        /// Whether or not the m_printenabled member variable has been specified in the ini file.
        /// </summary>
        private bool m_bprintenabledset = false ;

        /// <summary>
        /// Whether or not the m_printimagetype member variable has been specified in the ini file.
        /// </summary>
        private bool m_bprintimagetypeset = false ;

        /// <summary>
        /// Whether or not the m_printimageprinter member variable has been specified in the ini file.
        /// </summary>
        private bool m_bprintimageprinterset = false ;

        /// <summary>
        /// Whether or not the m_annotationheader member variable has been specified in the ini file.
        /// </summary>
        private bool m_bannotationheaderset = false ;

        /// <summary>
        /// Whether or not the m_annotationsdisplay member variable has been specified in the ini file.
        /// </summary>
        private bool m_bannotationsdisplayset = false ;

        /// <summary>
        /// Whether or not the m_annotationsgraphical member variable has been specified in the ini file.
        /// </summary>
        private bool m_bannotationsgraphicalset = false ;

        /// <summary>
        /// Whether or not the m_annoationsprint member variable has been specified in the ini file.
        /// </summary>
        private bool m_bannotationsprintset = false ;

        /// <summary>
        /// Whether or not the m_annotationsfontsize member variable has been specified in the ini file.
        /// </summary>
        private bool m_bannotationsfontsizeset = false ;

        /// <summary>
        /// Whether or not the m_linksenabled member variable has been specified in the ini file.
        /// </summary>
        private bool m_blinksenabledset = false ;

        /// <summary>
        /// Whether or not the m_usetifmulti member variable has been specified in the ini file.
        /// </summary>
        private bool m_busetifmultiset = false ;

        /// <summary>
        /// Whether or not the m_deletepostemail member variable has been specified in the ini file.
        /// </summary>
        private bool m_bdeletepostemailset = false ;

        /// <summary>
        /// Whether or not the m_deletepostfax member variable has been specified in the ini file.
        /// </summary>
        private bool m_bdeletepostfaxset = false ;

        /// <summary>
        /// Whether or not the m_viewduplex member variable has been specified in the ini file.
        /// </summary>
        private bool m_bviewduplexset = false ;

        /// <summary>
        /// Whether or not the m_oldfaxclient member variable has been specified in the ini file.
        /// </summary>
        private bool m_boldfaxclientset = false ;

        /// <summary>
        /// Whether or not the m_emailtopdf member variable has been specified in the ini file.
        /// </summary>
        private bool m_bemailtopdfset = false ;

        /// <summary>
        /// Whether or not the m_htmlcharset member variable has been specified in the ini file.
        /// </summary>
        private bool m_bhtmlcharsetset = false;

        /// <summary>
        /// Whether ViewOpenMode has been supplied, by GetData or the setter.
        /// </summary>
        private bool m_bviewopenmodeset = false ;

        /// <summary>
        /// Whether PDFOpenMode has been supplied, by GetData or the setter.
        /// </summary>
        private bool m_bpdfopenmodeset = false ;

        /// <summary>
        /// Whether AdobeShowToolbar has been supplied, by GetData or the setter.
        /// </summary>
        private bool m_badobeshowtoolbarset = false;

        #endregion

    }
}
