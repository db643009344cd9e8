using System;
using System.Windows.Forms;
using DbImageViewer;
using System.Net;
using System.IO;
using System.Web;
using AxAcroPDFLib;
using DbArchiveLib;
using System.Xml;
using DbWebQCommon;

namespace DbWebQViewer
{
  /// <summary>
  /// DbWebQ viewer.
  /// </summary>
  public partial class uctlViewer : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// The displayed side depends on the toolbar state. Duplex view loads the front into the first
    /// viewer and any back into the second. Front/Back mode loads the back, or the front when there
    /// is no back, into the first viewer. The rotation argument is not read, because the rotation
    /// stored on the page is used instead.
    /// </summary>
    private bool LoaddbViewPage (	int npagepos, int rotation, int viewer)
    {
      //******************************************************
      // Method : LoaddbViewPage
      // Purpose : Loads front and back sides of page
      // Parameters: 

      // Integer position of page in entity
      // Rotation for which the page is to be loaded
      // Int value to indicate on which viewer display the page

      // Return value:

      // True if success, false otherwise
      //******************************************************

      string	strbaseurl = "";
      bool bisback = false;
      string strfront = "";
      string strback = null;
      int back_rotation = 0;
      int front_rotation = 0;

        // Every side request shares this GETBLOBCACHE base URL. Only the page index parameter is
        // appended per side.
        strbaseurl = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE&" + m_sidname + "=" + m_sidvalue + "&" + m_blobname + "=" + m_blobvalue + "&" + m_blobtypename + "=" + m_blobtypevalue;
      
      // Get Front and Back data

      V1DocumentList.Page page1 = this.m_pages.GetPageBySidePosition(npagepos, ref bisback);
      if (page1 == null) 
      {
        MessageBox.Show("Failed to obtain page data from specified page index", "View Page", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }

      if (this.tbbtnViewDuplex.Checked)
        {
          // The second viewer is loaded only when the page has a back name. Otherwise strback
          // stays null and the back load below is skipped.
          if (!String.IsNullOrEmpty(page1.BackName))
            {
              strback = strbaseurl + "&" + this.m_pageidxname + "=" + page1.BackPosition;
               back_rotation = page1.BackRotation;
            }
         strfront = strbaseurl + "&" + this.m_pageidxname + "=" + page1.FrontPosition;
         front_rotation = page1.FrontRotation;
        }
      else
        {
          if (this.tbbtnFrontBack.Checked)
            {
            if (!String.IsNullOrEmpty(page1.BackName))
            {
              strfront = strbaseurl + "&" + this.m_pageidxname + "=" + page1.BackPosition;
              front_rotation = page1.BackRotation;
            }
            else
            {
              strfront = strbaseurl + "&" + this.m_pageidxname + "=" + page1.FrontPosition;
              front_rotation = page1.FrontRotation;
            }
          }
      else
      {
          strfront = strbaseurl + "&" + this.m_pageidxname + "=" + page1.FrontPosition;
          front_rotation = page1.FrontRotation;
        }
      }
      LogMessage(strfront);

        // The front is loaded before the back. A front failure returns early, so no back is
        // attempted.
        if (!LoaddbViewPage(strfront, front_rotation, false)) return false;

        LogMessage("Front viewer page loaded.");

      if (!String.IsNullOrEmpty(strback))
      {
        LogMessage(strback);
        if (!LoaddbViewPage(strback, back_rotation, true)) return false;
        LogMessage("Back viewer page loaded.");
      }
      return true;
    }

    /// <summary>
    /// Checks the host and URL alias first, then fills default parameter names, then requires the
    /// document id, SID, tag names and tag values. On failure strerrmsg holds the first missing
    /// item. The default names are written into the fields, so later URL building relies on this
    /// call having run.
    /// </summary>
    private bool GetMultiExportingParameters (ref string strerrmsg)
    {
      //******************************************************
      // Method : GetMultiExportingParameters
      // Purpose : Check that export parameters have been specified
      // Parameters: strerrmsg;			 Reference message
      //			     Nothing returned
      // Return value:
      //			     True if return string length > 0
      //******************************************************
      if (String.IsNullOrEmpty(m_dbwebqhosturl))
      {
        strerrmsg = "DbWebQ host parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_dbwebqurl))
      {
        strerrmsg = "DbWebQ URL alias parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_dbqcmdname))		m_dbqcmdname = "DbQCMD";
      if (String.IsNullOrEmpty(m_dbqcmdviewvalue))		m_dbqcmdviewvalue = "VIEW";
      if (String.IsNullOrEmpty(m_dbqcmdsearchvalue))		m_dbqcmdsearchvalue = "SEARCH";
      if (String.IsNullOrEmpty(m_sidname))			m_sidname = "SID";
      if (String.IsNullOrEmpty(m_docidname))			m_docidname = "DOCID";
      if (String.IsNullOrEmpty(m_blobtypename))		m_blobtypename = "BLOBTYPE";
      if (String.IsNullOrEmpty(m_blobname))			m_blobname = "BLOB";
      if (String.IsNullOrEmpty(m_pageidxname))		m_pageidxname = "PAGEIDX";

      if (String.IsNullOrEmpty(m_docidvalue))
      {
        strerrmsg = "Document type id parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_sidvalue))
      {
        strerrmsg = "SID parameter is missing";
        return false;
      }
      
      if (String.IsNullOrEmpty(m_tagnames))
      {
        strerrmsg = "Tag names parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_tagvalues))
      {
        strerrmsg = "Tag values parameter is missing";
        return false;
      }
      return true;	
    }

    /// <summary>
    /// Same ordering as the export check, except that the blob id and blob type are required
    /// instead of tags. It must run before any URL is built from the m_* names, since it supplies
    /// their defaults.
    /// </summary>
    private bool GetViewingParameters(ref string strerrmsg)
    {
      //******************************************************
      // Method : GetViewingParameters
      // Purpose : Check that viewing parameters have been specified
      // Parameters: strerrmsg;			 Reference message
      //			     Nothing returned
      // Return value:
      //			     True false if return string length = 0
      //******************************************************
      if (String.IsNullOrEmpty(m_dbwebqhosturl))
      {
        strerrmsg = "DbWebQ host parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_dbwebqurl))
      {
        strerrmsg = "DbWebQ URL alias parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_dbqcmdname))	   m_dbqcmdname = "DbQCMD";
      if (String.IsNullOrEmpty(m_dbqcmdviewvalue))	 m_dbqcmdviewvalue = "VIEW";
      if (String.IsNullOrEmpty(m_dbqcmdsearchvalue))   m_dbqcmdsearchvalue = "SEARCH";
      if (String.IsNullOrEmpty(m_sidname))		   m_sidname = "SID";
      if (String.IsNullOrEmpty(m_docidname))		   m_docidname = "DOCID";
      if (String.IsNullOrEmpty(m_blobtypename))		 m_blobtypename = "BLOBTYPE";
      if (String.IsNullOrEmpty(m_blobname))		   m_blobname = "BLOB";
      if (String.IsNullOrEmpty(m_pageidxname))		 m_pageidxname = "PAGEIDX";

      if (String.IsNullOrEmpty(m_docidvalue))
      {
        strerrmsg = "Document type id parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_sidvalue))
      {
        strerrmsg = "SID parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_blobvalue))
      {
        strerrmsg = "BLOB id parameter is missing";
        return false;
      }

      if (String.IsNullOrEmpty(m_blobtypevalue))
      {
        strerrmsg = "BLOB type parameter is missing";
        return false;
      }
      return true;	
    }

    /// <summary>
    /// Removes the current displays and hides tbDisplay before loading the first side. This
    /// ordering keeps the old controls from staying in Controls alongside the new ones.
    /// </summary>
    private void ViewBlobDocument ()
    {
      //******************************************************
      // Method : ViewBlobDocument
      // Purpose : Displays the specified DbWebQ document
      // Parameters: 
      //			     Nothing input
      //			     Nothing returned
      // Return value:
      //			     Nothing returned
      //******************************************************

      // Unload current image

      UnloadPage();

      // Initiate Viewer On

      this.tbDisplay.Visible = false;
      // Viewing always starts at side 1. The duplex setting is then taken from the user registry
      // value, falling back to the ini default when that value is missing or not a valid bool.
      m_pagepos = 1;

      // Apply ini settings to viewing modes in control

      bool bFrontBack = m_dbinisettings.ViewDuplex;
      bool vsettings = false;
      string strval = "";
      strval = QuaneRo.RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "ViewDuplex", bFrontBack.ToString());
      if (bool.TryParse(strval, out vsettings)) 	this.tbbtnViewDuplex.Checked = vsettings;
      else this.tbbtnViewDuplex.Checked = bFrontBack;
      
      // Initiate fist page

      this.GotoPage (m_pagepos);
    }

    /// <summary>
    /// Used when no document list is available. It builds one front-only Page per side, numbered
    /// 1..n with zero rotation, and appends them to any pages already in m_pages.
    /// </summary>
    private bool LoadBLOBStructureDirect ()
    {
      //******************************************************
      // Method : LoadBLOBStructureDirect
      // Purpose : Creates respective structure for sides
      // Parameters: 
      //			     Nothing input
      //			     Nothing returned
      // Return value:
      //			     True if success, false otherwise
      //******************************************************

      // Generate sides from max sides

      int intnumsides = 0;
      if (!Int32.TryParse(m_maxnumsides, out intnumsides))
      {
        MessageBox.Show("Illegal value for number of pages", "Generate Pages Structure", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }
      // A count of zero or below is rejected, because at least one page is needed for side 1 to
      // exist.
      if (intnumsides <= 0)
      {
        MessageBox.Show("Zero number of pages specified", "Generate Pages Structure", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }

      int i = 0;
      for (i = 1; i <= intnumsides; i++)
      {
        V1DocumentList.Page page1 = new V1DocumentList.Page();
        page1.FrontName = i.ToString();
        page1.FrontRotation = 0;
        page1.FrontPosition = i;
        this.m_pages.Pages.Add(page1);
      }
      return true;	
    }
    
    /// <summary>
    /// Links are optional. With no links source, or when the read fails, it returns without a
    /// message. Only data that cannot be interpreted is reported.
    /// </summary>
    private void LoadLinks ()	
    {
      //******************************************************
      // Method : LoadLinks
      // Purpose : Loads indexing fields link information
      //			    Tags names must be present to get the correct count 
      //			    of linked indexing fields
      // Parameters: 
      //			     Names not returned
      //			     Nothing returned
      // Return value:
      //			     Nothing returns
      //******************************************************

      string linksURL = "";
      if (String.IsNullOrEmpty(this.m_linksfilename)) return;

      linksURL = this.m_linksfilename;
      LogMessage(linksURL);

      string[] strdata = this.ReadURLDataLines(linksURL, "Load links", m_dbinisettings.HTMLCharSet);
      if (strdata == null) return;
      LogMessage("Links loaded");
      if (!m_links.GetData(strdata))
      {
        MessageBox.Show("Failed to interpret links data", "Load links", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }

    /// <summary>
    /// Permissions are parsed as one integer. If the source is missing, empty or not an integer,
    /// m_perms keeps its previous value and the user is told.
    /// </summary>
    private void LoadPermissions ()
    {
      //******************************************************
      // Method : LoadPermissions
      // Purpose : Loads permissions
      //			    Tags names must be present to get the correct count 
      //			    of linked indexing fields
      // Parameters: 
      //			     Names not returned
      //			     Nothing returned
      // Return value:
      //			     Nothing returns
      //******************************************************

      string permsURL = "";
      int int_perms = 0;
      string strerrmsg = "";

      if (String.IsNullOrEmpty(this.m_permsfilename))
      {
        MessageBox.Show("Permissions container file has not been specified", "Load Permissions", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
      else
      {
        permsURL = this.m_permsfilename;
        LogMessage(permsURL);
        string strperms = DataTransport.ReadURLData(permsURL, "Load Permissions", m_const_asc_name, ref strerrmsg);
        if (String.IsNullOrEmpty(strperms))
        {
          MessageBox.Show(strerrmsg, "Load Permissions", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        else
        {
          LogMessage("Permissions loaded");
          if (!int.TryParse(strperms, out int_perms))
          {
            MessageBox.Show("Invalid permissions data", "Load Permissions", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          }
          else
            m_perms = int_perms;
        }
      }
    }

    /// <summary>
    /// Tags are required and each failure is reported. An interpreted container with no names is
    /// also treated as a failure, because printing and export need tag names.
    /// </summary>
    private void LoadTags ()
    {
      //******************************************************
      // Method : LoadTags
      // Purpose : Loads indexing fields 
      //			    Tags names must be present to get the correct count 
      //			    of linked indexing fields
      // Parameters: 
      //			     Names not returned
      //			     Nothing returned
      // Return value:
      //			     Nothing returns
      //******************************************************

      string tagsURL = "";
      if (String.IsNullOrEmpty(this.m_tagsfilename))
      {
        MessageBox.Show("Tag container file has not been specified", "Load Tag Data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
      else
      {
        tagsURL = this.m_tagsfilename;
        LogMessage(tagsURL);
        string[] strdata = this.ReadURLDataLines(tagsURL, "Load Tag Data", m_dbinisettings.HTMLCharSet);
        if (strdata == null) return;
        LogMessage("Tags loaded");
        if (!m_tags.GetData(strdata))
        {
          MessageBox.Show("Empty tag data container", "Load Tag Data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        else if (m_tags.Names.Count == 0)
        {
          MessageBox.Show("Failed to interpet tag data", "Load Tag Data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
      }
    }

    /// <summary>
    /// With no client config URL it falls back to dbclient.dbini at the host root. This runs before
    /// tags and links, which read HTMLCharSet from these settings. A read failure leaves the
    /// settings at their defaults.
    /// </summary>
    private void LoadDbIniSettings ()
    {
      //******************************************************
      // Method : LoadDbIniSettings
      // Purpose : Loads settings for management of solution display settings
      //			    If no settings source is specified defaults are supplied as
      //			    constant values 
      // Parameters: 
      //			     Names not returned
      //			     Nothing returned
      // Return value:
      //			     Nothing returns
      //******************************************************
      string vwsURL = "";
      if (!String.IsNullOrEmpty(this.m_clientconfigurl))
        vwsURL = m_clientconfigurl;
      else
        vwsURL = m_dbwebqhosturl + @"/dbclient.dbini";

      LogMessage(vwsURL);

      string[] strdata = this.ReadURLDataLines(vwsURL, "Load Viewer Settings", m_const_asc_name);
      if (strdata == null) return;
      LogMessage("DbClient.dbini loaded");
      if (!m_dbinisettings.GetData(strdata))
      {
        MessageBox.Show("Failed to interpet viewer settings", "Load Viewer Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }

    /// <summary>
    /// Requests the document list with GETDL for the current blob. The server response must be a
    /// single-line stream, because line boundaries cannot otherwise be recovered.
    /// </summary>
    private bool LoadBLOBStructureFromDL ()
    {
      //******************************************************
      // Method : LoadBLOBStructureFromDL
      // Purpose : Loads document structure from Document List
      //				First determine if the URL is valid, if so generate pages
      // Parameters: 
      //			     Nothing input
      //			     Nothing returned
      // Return value:
      //			     True if success, false otherwise
      //******************************************************

      // Generate the URL for acceesing the document list

      string strdlurl = "";
      strdlurl = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETDL&" + m_sidname + "=" + m_sidvalue + "&" + m_blobname + "=" + m_blobvalue;
      LogMessage(strdlurl);

      // Read the data from the server into a string array
      // Note: Single line data stream must be returned, otherwise we dont know where lines start/end

      string[] strDataLines = this.ReadURLDataLines(strdlurl, "Read DL", m_const_asc_name);
      if (strDataLines == null) return false;

      // If we have data initialised the page structure

      LogMessage("Document list (dl) loaded");

      string strerr = "";
      if (!this.m_pages.LoadPages("home", strDataLines, ref strerr))
      {
        MessageBox.Show(strerr, "Load DL", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }
      else return true;
    }

    /// <summary>
    /// Positions are 1-based side positions. bback reports whether the position falls on a back
    /// side, and that decides which stored rotation is used.
    /// </summary>
    private bool GotoPage (int npagepos)
    {
      //******************************************************
      // Method : GotoPage
      // Purpose : Loads indicate page and display orientation
      // Parameters: 
      //			     Integer page position
      //			     Nothing returned
      // Return value:
      //			     True if success, false otherwise
      //******************************************************

      int rotation = 0;
      int viewer = 0;
      bool bback = false;

      // Uses 1 to base indexing

      V1DocumentList.Page page1 = m_pages.GetPageBySidePosition(npagepos, ref bback);
      
      // Determine viewer

      viewer = DbArchiveLib.Common.BLOBViewer(m_blobtype);
      if (!DbArchiveLib.Common.BLOBValid(m_blobtype)) 
      {
        MessageBox.Show("Unable to view document specified by blob " + m_blobvalue + " blob type " + m_blobtype, "View Page", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }

      if (page1 == null )
      {
        MessageBox.Show("Illegal page index specified", "View Page", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }
      if (bback) 	rotation = page1.BackRotation;
      else		rotation = page1.FrontRotation;

      if (!LoadPage(npagepos, rotation, viewer)) return false;

      return true;
    }

    private void SetToolbarStatus()
    {
      //******************************************************
      // Method : SetToolbarStatus
      // Purpose : Sets toolbar panes visibilty
      // Parameters: 
      //			     No input
      //			     Nothing returned
      // Return value:
      //			     None
      //******************************************************

      int intnumsides = m_numsides;
      bool bpenmode = true;
      bool bnenmode = true;

      bool bfenmode = true;
      bool blenmode = true;

      if (FirstViewableEntity())
      {
        bpenmode = false;
        bfenmode = false;
      }

      if (LastViewableEntity())
      {
        bnenmode = false;
        blenmode = false;
      }

      this.tbbtnPrevious.Enabled = bpenmode;
      this.tbbtnNext.Enabled = bnenmode;

      this.tbbtnFirst.Enabled = bfenmode;
      this.tbbtnLast.Enabled = blenmode;

      // Both side buttons are disabled when the current page has no back. Front/Back is also
      // disabled while duplex view is on, because both sides are already visible.
      if (!this.BackIsPresent(m_pagepos))
      {
        this.tbbtnFrontBack.Enabled = false;
        this.tbbtnViewDuplex.Enabled = false;
      }
      else
      {
        this.tbbtnFrontBack.Enabled = !this.tbbtnViewDuplex.Checked;
        this.tbbtnViewDuplex.Enabled = true;
      }
    }

    /// <summary>
    /// The image displays are compared as object so that the null test uses reference equality, not
    /// any equality operator the viewer type may define. Each field is set to null after removal so
    /// later null checks reflect what is shown.
    /// </summary>
    private void UnloadPage ()
    {
      //******************************************************
      // Method : UnloadPage
      // Purpose : Removes image or text displays
      // Parameters: 
      //			     Nothing input
      //			     Nothing returned
      // Return value:
      //			     Nothing
      //******************************************************

      if (this.rtxtBlobDisplay != null)
      {
        this.splitContainer1.Panel1.Controls.Remove(this.rtxtBlobDisplay);
        this.rtxtBlobDisplay = null;
      }

      if (this.wbBlobDisplay1 != null)
      {
        this.splitContainer1.Panel1.Controls.Remove(this.wbBlobDisplay1);
        this.wbBlobDisplay1 = null;
      }
      
      if (this.dbBlobDisplay1 != null)
      {
        this.splitContainer1.Panel1.Controls.Remove(this.dbBlobDisplay1);
        this.dbBlobDisplay1 = null;
      }

      if (this.dbBlobDisplay2 != null)
      {
        this.splitContainer1.Panel1.Controls.Remove(this.dbBlobDisplay2);
        this.dbBlobDisplay2 = null;
      }
    }

    /// <summary>
    /// Sends GETBLOBCONVERT for the current side only to trigger conversion on the server. The
    /// response and any error are discarded.
    /// </summary>
    private void ConvertBLOBToDisplayFormat ()
    {
      
      //******************************************************
      // Method : ConvertBLOBToDisplayFormat
      // Purpose : Initiates conversion of blob to display format
      //				by setting destination to nowhere
      // Parameters: 
      //			     Nothing input
      //			     Nothing returned
      // Return value:
      //			     Nothing
      //******************************************************

      string strerrmsg = "";
      string cvtnowhereURL = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCONVERT&" + m_sidname + "=" + m_sidvalue + "&" + m_blobname + "=" + m_blobvalue + "&" + m_blobtypename + "=" + m_blobtypevalue + "&" + m_pageidxname + "=" + m_pagepos.ToString();
      SendHTTPAction(cvtnowhereURL, ref strerrmsg);
    }

    /// <summary>
    /// Opens and then closes the request without reading the body. Success means only that the
    /// request could be opened.
    /// </summary>
    private bool SendHTTPAction (string URIsend, ref string strerrmsg)
    {
      //******************************************************
      // Method : SendHTTPAction
      // Purpose : Performs an http get operation
      // Parameters: 

      // String containing action name
      // String reference memory to store error message

      // Return value:
      
      // Empty string if success, otherwise
      // String containing error message
      //******************************************************

      HttpWebResponse respn = null;
      Stream respstrm = null;
      StreamReader respreader = null;

      if (!DataTransport.DbHTTPOpenHttpRequest(URIsend, ref respn, ref respstrm, ref respreader, ref strerrmsg))
      {
        return false;
      }
      // The close result is ignored, so true is returned even if closing reports an error.
      DataTransport.DbHTTPCloseHttpRequest(ref respn, ref respstrm, ref respreader, ref strerrmsg);
      return true;
    }

    private void tbbtnFitPage_Click(object sender, System.EventArgs e)
    {
      if (this.dbBlobDisplay1 != null)
      {
        // Setting the preserve flag keeps this fit mode when the user navigates. The same applies
        // to every zoom and rotate handler below, for each viewer that exists.
        m_v1preservezoom = true;
        this.dbBlobDisplay1.FitPage = true;
        this.dbBlobDisplay1.RefreshImage();
      }
      if (this.dbBlobDisplay2 != null)
      {
        m_v2preservezoom = true;
        this.dbBlobDisplay2.FitPage = true;
        this.dbBlobDisplay2.RefreshImage();
      }
    }

    private void tbbtnFitWidth_Click(object sender, System.EventArgs e)
    {
      if (this.dbBlobDisplay1 != null)
      {
        m_v1preservezoom = true;
        this.dbBlobDisplay1.FitToWidth();
      }
      if (this.dbBlobDisplay2 != null)
      {
        m_v2preservezoom = true;
        this.dbBlobDisplay2.FitToWidth();
      }
    }

    private void tbbtnZoom100_Click(object sender, System.EventArgs e)
    {
      if (this.dbBlobDisplay1 != null)
      {
        m_v1preservezoom = true;
        this.dbBlobDisplay1.ActualSize();
      }
      if (this.dbBlobDisplay2 != null)
      {
        m_v2preservezoom = true;
        this.dbBlobDisplay2.ActualSize();
      }
    }

    private void tbbtnZoomOut_Click(object sender, System.EventArgs e)
    {
      if (this.dbBlobDisplay1 != null)
      {
        m_v1preservezoom = true;
        // Zoom out and zoom in are reciprocal, since 0.8 × 1.25 = 1.0. One click each way returns
        // to the previous scale.
        this.dbBlobDisplay1.ZoomBy (0.8f);
      }
      if (this.dbBlobDisplay2 != null)
      {
        m_v2preservezoom = true;
        this.dbBlobDisplay2.ZoomBy (0.8f);
      }
    }

    private void tbbtnZoomIn_Click(object sender, System.EventArgs e)
    {
      if (this.dbBlobDisplay1 != null)
      {
        m_v1preservezoom = true;
        this.dbBlobDisplay1.ZoomBy (1.25f);
      }
      if (this.dbBlobDisplay2 != null)
      {
        m_v2preservezoom = true;
        this.dbBlobDisplay2.ZoomBy (1.25f);
      }
    }

    private void tbbtnRotateLeft_Click(object sender, System.EventArgs e)
    {
      if (this.dbBlobDisplay1 != null)
      {
        m_v1preservezoom = true;
        this.dbBlobDisplay1.Rotate(false);
      }
      if (this.dbBlobDisplay2 != null)
      {
        m_v2preservezoom = true;
        this.dbBlobDisplay2.Rotate(false);
      }
    }

    private void tbbtnRotateRight_Click(object sender, System.EventArgs e)
    {
      if (this.dbBlobDisplay1 != null)
      {
        m_v1preservezoom = true;
        this.dbBlobDisplay1.Rotate(true);
      }
      if (this.dbBlobDisplay2 != null)
      {
        m_v2preservezoom = true;
        this.dbBlobDisplay2.Rotate(true);
      }
    }

    private void tbbtnNext_Click(object sender, System.EventArgs e)
    {
      this.NextPage();
    }

    private void FirstPage()
    {
      //******************************************************
      // Method : FirstPage
      // Purpose : Resets Entity view to first page
      // Parameters: 
      //			     No input
      //			     No return
      // Return value:
      //			     None
      //******************************************************

      bool backoff = tbbtnFrontBack.Checked;
      tbbtnFrontBack.Checked = false;
      if (this.GotoPage(1))
      {
        m_pagepos = 1;
        this.SetToolbarStatus();
        // Bring annotations into view should there be any.
        this.DisplayGraphicalAnnotations( m_pagepos );

        // Implement size settings, otherwise Adobe viewer not correctly resized as its thumbnailpanel is on margin

        this.FixSizeDbViewer1();
        this.FixSizeDbViewer2();
        }
      else
        tbbtnFrontBack.Checked = backoff;
      this.SetFrontBackImage();
      this.SetAnnotationMode();
      this.FitWidthToNavigated();
    }

    private void LastPage()
    {
      //******************************************************
      // Method : LastPage
      // Purpose : Sets entity view to last page
      // Parameters: 
      //			     No input
      //			     No return
      // Return value:
      //			     None
      //******************************************************
      bool fb = false;
      bool backoff = tbbtnFrontBack.Checked;
      // The last side is shown as a back when that page has a back name. Otherwise its front is
      // shown.
      V1DocumentList.Page page1 = m_pages.GetPageBySidePosition(m_numsides, ref fb);
      if (page1 != null)
      {
        if (!String.IsNullOrEmpty(page1.BackName))
          tbbtnFrontBack.Checked = true;
      }
      
      // m_numsides is used as the last side position. It must agree with the side count held in
      // m_pages, or GotoPage fails.
      if (this.GotoPage (m_numsides))
      {
        m_pagepos = m_numsides;
        this.SetToolbarStatus();

        // Bring annotations into view should there be any.

        this.DisplayGraphicalAnnotations( m_pagepos );

        // Implement size settings, otherwise Adobe viewer not correctly resized as its thumbnailpanel is on margin

        this.FixSizeDbViewer1();
        this.FixSizeDbViewer2();
      }
      else
        tbbtnFrontBack.Checked = backoff;
      this.SetFrontBackImage();
      this.SetAnnotationMode();
      this.FitWidthToNavigated();
    }

    private bool LastViewableEntity()
    {
      //******************************************************
      // Method : LastViewableEntity
      // Purpose : Establish if at end of viewable entity
      // Parameters: 

      // No input
      // No return

      // Return value:

      // TRUE if at end of entity, FALSE otherwise
      //******************************************************
      
      bool bback = false;
      
      if (m_pages == null)  return false;
      V1DocumentList.Page page1 = m_pages.GetPageBySidePosition(m_pagepos, ref bback);
      if (page1 == null) return false;
      if (this.tbbtnViewDuplex.Checked)
      {
        // In duplex view the end is reached by page object rather than side number. The last Page
        // entry is last whichever of its sides m_pagepos points at.
        if (page1 == m_pages.Pages[m_pages.Pages.Count - 1])
          return true;
      }
      else
      {
        // In single-side view the end is reached when the side position equals m_numsides, which
        // counts sides and not Page entries.
        if (m_pagepos == m_numsides) return true;
      }
      return false;
    }
    private bool FirstViewableEntity()
    {
      //******************************************************
      // Method : FirstViewableEntity
      // Purpose : Establish if at beginning of viewable entity
      // Parameters: 

      // No input
      // No return

      // Return value:

      // TRUE if at beginning of entity, FALSE otherwise
      //******************************************************
      
      bool bback = false;
      
      if (m_pages == null)  return false;
      V1DocumentList.Page page1 = m_pages.GetPageBySidePosition(m_pagepos, ref bback);
      if (page1 == null) return false;
      if (this.tbbtnViewDuplex.Checked)
      {
        // In duplex view this compares against the first Page entry, so a position on its back
        // side still counts as first.
        if (page1 == m_pages.Pages[0])
          return true;
      }
      else
      {
        if (m_pagepos == 1) return true;
      }
      return false;
    }

    private void NextPage ()
    {
      //******************************************************
      // Method : NextPage
      // Purpose : Display next page in entity
      // Parameters: 
      //			     No input
      //			     No return
      // Return value:
      //			     None
      //******************************************************

      bool bback = false;
      int tgtpgposn = m_pagepos;
      bool backoff = tbbtnFrontBack.Checked;
      
      // In duplex view a step moves one Page entry, and therefore one or two sides, landing on
      // that entry's front position. At the last entry tgtpgposn stays at m_pagepos and the
      // current page is reloaded.
      if (tbbtnViewDuplex.Checked)
      {
        int intpageindex = 0;
        V1DocumentList.Page rpage1 = m_pages.GetPageBySidePosition(m_pagepos, ref bback, ref intpageindex);
        if (rpage1 != null)
        {
          intpageindex ++;
          if (intpageindex < m_pages.Pages.Count)
          {
            V1DocumentList.Page tpage1 = m_pages.Pages[intpageindex];
            tgtpgposn = tpage1.FrontPosition;
          }
        }
      }
      else
      {
        // In single-side view a step moves one side. The Front/Back button is synced to whether
        // the target side is a back, so LoaddbViewPage picks the matching side.
        tgtpgposn = m_pagepos + 1;
        V1DocumentList.Page page1 = m_pages.GetPageBySidePosition(tgtpgposn, ref bback);
        if (page1 != null) tbbtnFrontBack.Checked = bback;
      }
      
      if (this.GotoPage (tgtpgposn)) 
        {
        m_pagepos = tgtpgposn;
        this.SetToolbarStatus();

        // Bring annotations into view should there be any.

        this.DisplayGraphicalAnnotations( m_pagepos );

        // Implement size settings, otherwise Adobe viewer not correctly resized as its thumbnailpanel is on margin

        this.FixSizeDbViewer1();
        this.FixSizeDbViewer2();
        }
      else
        tbbtnFrontBack.Checked = backoff;
      
      this.SetFrontBackImage();
      this.SetAnnotationMode();
      this.FitWidthToNavigated();
    }

    private void PreviousPage ()
    {
      //******************************************************
      // Method : PreviousPage
      // Purpose : Display previous page in entity
      // Parameters: 
      //			     No input
      //			     No return
      // Return value:
      //			     None
      //******************************************************

      bool bback = false;
      int tgtpgposn = m_pagepos;
      bool backoff = tbbtnFrontBack.Checked;
      
      // Mirrors NextPage. At the first Page entry the index becomes -1, so the current position is
      // reloaded.
      if (tbbtnViewDuplex.Checked)
      {
        int intpageindex = 0;
        V1DocumentList.Page rpage1 = m_pages.GetPageBySidePosition(m_pagepos, ref bback, ref intpageindex);
        if (rpage1 != null)
        {
          intpageindex --;
          if (intpageindex >= 0)
          {
            V1DocumentList.Page tpage1 = m_pages.Pages[intpageindex];
            tgtpgposn = tpage1.FrontPosition;
          }
        }
      }
      else
      {
        // At side 1 the target becomes 0. GetPageBySidePosition then gives null and GotoPage
        // reports an illegal page index.
        tgtpgposn = m_pagepos - 1;
        V1DocumentList.Page page1 = m_pages.GetPageBySidePosition(tgtpgposn, ref bback);
        if (page1 != null) tbbtnFrontBack.Checked = bback;
      }
      
      if (this.GotoPage (tgtpgposn)) 
      {
        m_pagepos = tgtpgposn;
        this.SetToolbarStatus();

        // Bring annotations into view should there be any.

        this.DisplayGraphicalAnnotations( m_pagepos );

        // Implement size settings, otherwise Adobe viewer not correctly resized as its thumbnailpanel is on margin

        this.FixSizeDbViewer1();
        this.FixSizeDbViewer2();
      }
      else
        tbbtnFrontBack.Checked = backoff;
     
      this.SetFrontBackImage();
      this.SetAnnotationMode();
      this.FitWidthToNavigated();
    }

    /// <summary>
    /// After navigation a viewer keeps a zoom the user chose; otherwise, when the ini ViewOpenMode
    /// is "fitwidth", the new side is fitted to the width.
    /// </summary>
    private void FitWidthToNavigated()
    {
      if (m_dbinisettings.ViewOpenMode.ToUpper() != "FITWIDTH") return;
      if (this.dbBlobDisplay1 != null && !m_v1preservezoom) this.dbBlobDisplay1.FitToWidth();
      if (this.dbBlobDisplay2 != null && this.dbBlobDisplay2.Visible && !m_v2preservezoom) this.dbBlobDisplay2.FitToWidth();
    }

    private void tbbtnPrevious_Click(object sender, System.EventArgs e)
    {
      this.PreviousPage();
    }

    private void tbbtnFirst_Click(object sender, System.EventArgs e)
    {
      this.FirstPage();
    }

    private void tbbtnLast_Click(object sender, System.EventArgs e)
    {
      this.LastPage ();
    }

    private void PrintDocument ()
    {
      //******************************************************
      // Method : PrintDocument
      // Purpose : Organise detection of printing destination
      // Parameters: 

      // No input
      // No return

      // Return value:

      // No return
      //******************************************************

      if (this.m_dbinisettings.PrintImageType.ToUpper() == "SERVER")	this.PrintServer();
      else
        this.PrintClient();
    }

    private bool XMLIsDocumentUnpackingSuccessful (XmlDocument xmlDoc, ref string strerrmsg)
    {
      //******************************************************
      // Method : XMLIsDocumentUnpackingSuccessful
      // Purpose : Checks the document count of processed document unpack
      // Parameters: 

      // Xml Document
      // String Reference message

      // Return value:

      // Boolean, True if success, false if failure
      //			     Nothing returned
      //******************************************************

      int docCount = 0;

      // A missing DOCUMENTS_INFO node or DOCUMENT_COUNT attribute throws here. The outer catch
      // turns that into a false result carrying the exception text.
      try
      {
        // Look for document count, 0 means image not stored

        XmlNode xmldocumentsinfo = xmlDoc.SelectSingleNode("DOCUMENTS/DOCUMENTS_INFO");
        String strdoccount = xmldocumentsinfo.Attributes["DOCUMENT_COUNT"].InnerText;

        if (!int.TryParse(strdoccount, out docCount)) 
        {
          strerrmsg = "Invalid document count in unpacked XML";
          return false;
        }

        // Exactly one document must come back. Any count above one is rejected as ambiguous before
        // the zero and negative cases are checked.
        if (docCount > 1) 
        {	
          strerrmsg = "Document count of " + docCount.ToString() + " specifies in non uniqueness in unpack return XML.";
          return false;
        }

        if (docCount == 0)
        {
          strerrmsg = "No documents specified in unpack return XML";
          return false;
        }

        // Only a negative count reaches this branch, because a count of zero has already returned.
        // The server's error text is read from DOCUMENT_ERROR, with a fixed message used when that
        // attribute is absent.
        if (docCount < 1)
        {
          // Err msg
          try
          {
            string strdocerr = xmldocumentsinfo.Attributes["DOCUMENT_ERROR"].InnerText;
            strerrmsg = "Document unpacking failed, unpack return XML conveys error " + strdocerr;
          }
          catch (Exception)
          {
            strerrmsg = "Document unpacking failed, no error message provided in unpack return XML";
          }
          return false;
        }
        return true;
      }
      catch (Exception ex) 
      {
        strerrmsg = ex.ToString();
        return false;
      }
    }

    /// <summary>
    /// Reads the PARAM children of DOCUMENTS/OBJECT by case-insensitive NAME. The blob value and
    /// blob type are required and must parse as Int32, while EXTN may stay empty. On any exception
    /// it logs and returns false without setting strerrmsg.
    /// </summary>
    private bool XMLGetDocumentData (XmlDocument xmlDoc, ref int blobvalue, ref int blobtype, ref int numsides, ref string extension, ref string strerrmsg)
    {
      //******************************************************
      // Method : XMLGetDocumentData
      // Purpose : Gets document blob data from processed document unpack
      // Parameters: 

      // Xml Document
      // String Reference message
      // Doc Blob Value
      // Doc BLOBTYPE

      // Return value:

      // Boolean, True if success, false if failure
      //			     Nothing returned
      //******************************************************

      string maxnumsides = "";
      string blobtypevalue = "";
      string blobvalueval = "";
      extension = "";

      try
      {
        XmlNode operation = xmlDoc.SelectSingleNode("DOCUMENTS/OBJECT");
        foreach (XmlNode node in operation.ChildNodes)
        {
          if (node.Name == "PARAM")
          {
            String nodename = node.Attributes["NAME"].InnerText; 
            String nodevalue =  node.Attributes["VALUE"].InnerText;
            // A later PARAM with the same name overwrites an earlier one, so the last duplicate
            // wins.
            if (nodename.ToUpper() == "BLOBVALUE")		blobvalueval =  node.Attributes["VALUE"].InnerText;
            if (nodename.ToUpper() == "BLOBTYPEVALUE")	blobtypevalue =  node.Attributes["VALUE"].InnerText;
            if (nodename.ToUpper() == "MAXNUMSIDES")		maxnumsides =  node.Attributes["VALUE"].InnerText;
            if (nodename.ToUpper() == "EXTN")			extension =  node.Attributes["VALUE"].InnerText;
          }
        }

        if (String.IsNullOrEmpty(blobvalueval))
        {
          strerrmsg = "Missing blob value in unpacked XML";
          return false;
        }
        if (String.IsNullOrEmpty(blobtypevalue))
        {
          strerrmsg = "Missing blob type in unpacked XML";
          return false;
        }

        if (!Int32.TryParse(blobvalueval, out blobvalue))
        {
          strerrmsg = "Invalid value for blob in unpacked XML";
          return false;
        }

        if (!Int32.TryParse(blobtypevalue, out blobtype))
        {
          strerrmsg = "Invalid value for blob type in unpacked XML";
          return false;
        }

        // Get pages

        numsides = 1;
        int intnumsides = 0;
        if (!String.IsNullOrEmpty(maxnumsides))
        {
          // The parsed value is taken as it stands. Zero or a negative number passes through here
          // unchecked.
          if (Int32.TryParse(maxnumsides, out intnumsides))  numsides = intnumsides;
        }
        return true;
      }
      catch (Exception ex) 
      {
        LogMessage(ex.ToString());
        return false;
      }
    }
    
    private void PrintServer ()
    {
      //******************************************************
      // Method : PrintServer
      // Purpose : Organise printing of unpacked document, or current entity
      //			     according to tags
      // Parameters: 

      // No input
      // No return

      // Return value:

      // No return
      //******************************************************

      string strresponse = "";
      string strprinter = "";
      string printURL = "";

      // If no tags names & values specified go nowhere 

      if (this.m_tags.Names.Count == 0) return;			// No names nothing to print

      frmPrint p1 = new frmPrint();
      p1.PrinterName = this.m_dbinisettings.PrintImagePrinter;
      p1.ShowDialog();
      if (!p1.OKClicked)
      {
        p1.Dispose();
        return;
      }
      
      // Setup parameters

      strprinter = p1.PrinterName;
      p1.Dispose();
      string strtags = this.m_tags.TagsToURLPart();

      // Build URI

      printURL = this.m_dbwebqhosturl + this.m_dbwebqurl;
      printURL += "?" + m_dbqcmdname + "=SVRPRINT";
      printURL += "&" + m_sidname + "=" + this.m_sidvalue;
      printURL += "&" + m_blobname + "=" + m_blobvalue;
      printURL += "&" + strtags;
      printURL += "&PRNSVR" + "=" + URLEncodeData(strprinter);

      LogMessage(printURL);

      string strxmlrespn = DataTransport.ReadURLData (printURL, "Print", m_const_asc_name, ref strresponse);
      // A null read shows the transport error. A response that arrives is still checked for a
      // server-side processing error before completion is logged.
      if (strxmlrespn == null) 
      {
        MessageBox.Show(strresponse, "Print", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      if (IsServerProcessError (strxmlrespn, "Print")) return;
      LogMessage("Print server side complete");
    }

    private void PrintClient ()
    {
      //******************************************************
      // Method : PrintClient
      // Purpose : Organise client printing to machine from the current view
      // Parameters: 

      // No input
      // No return

      // Return value:

      // No return
      //******************************************************

      if (m_blobtype == DbArchiveIF.TEXT)
            PrintClientText ();
      else  PrintClientImage (true);
    }
    }
    }
