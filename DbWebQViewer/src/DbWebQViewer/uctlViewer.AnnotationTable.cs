/*
 * Saves annotation edits to the server, runs the annotation list, switches page sides and duplex
 * view, searches the text view, and handles deferred layout, debug logging and the options dialog.
 * Edit and delete actions set flags on entries in m_annotations and then call SaveAnnotations.
 * SaveAnnotations sends changed and deleted entries together in one EDITANNOTATIONS request and
 * sends each new entry on its own through CreateAnnotation, after which the flags are cleared. The
 * list is rebuilt after every save, so rows reflect the server's answer. Settings such as column
 * widths, duplex view, splitter position and printing choice persist in the current user's
 * registry.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using DbArchiveLib;
using DbImageViewer;
using DbWebQCommon;
using V1DocumentList;
using DListBase = V1DocumentList.DListBase;
using Page = V1DocumentList.Page;
using QuaneRo;
using RegEdit = QuaneRo.RegEdit;
namespace DbWebQViewer
{
	public partial class uctlViewer : UserControl

	{

			#region Private Methods

			private void SaveAnnotations()
			{
				string urlstr = "";
				int apos = 0;
				int apos2 = 0;
				HttpWebResponse wr = null;
				Stream objstreamtorecv = null;
				StreamReader strmrdr = null;
				string strreason = "";

				// Until annotations have been downloaded nothing is sent, and the flags on changed
				// entries are left as they are.
				if (m_annotationsdownloaded == false) return;

				// Every request starts with the command, session and blob pairs; their parameter
				// names come from fields.
				urlstr = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "EDITANNOTATIONS" + "&" + m_sidname + "=" + m_sidvalue + "&" + m_blobname + "=" + m_blobvalue;

				// apos numbers the entries written into this batch, while apos2 is the
				// annotation's position in the whole collection and advances for every annotation,
				// changed or not.
				foreach (DocumentAnnotation objdocannot in m_annotations.Annotations)
				{
					if (objdocannot.IsDirty == true) // graphical annotation has been changed
					{
						if (objdocannot.IsDeleted == true) // it's a deleted graphical annotation
						{
							if ((m_perms & 512) > 0 && (m_perms & 2048) > 0) // can annotate & can remove annotations
							{
								// For example, the first batched entry deleting the annotation at
								// collection position 3 adds "&D0T0F=DEL&D0T0V=3".
								urlstr += "&D" + apos + "T0F=DEL" + "&D" + apos + "T0V=" + apos2;
								apos++;
							}
						}
						else
						{
							if (objdocannot.IsNew == true) // it's a new
							{
								if ((m_perms & 512) > 0 && (m_perms & 1024) > 0) // can annotate & can add annotations
								{
									// New annotations are posted at once in their own request and
									// do not advance apos, so a save holding only new entries
									// sends no batch.
									CreateAnnotation(objdocannot);
								}
							}
							else // it's an updated annotation
							{
								if ((m_perms & 512) > 0 && (m_perms & 1024) > 0) // can annotate & can add annotations
								{
									// Each updated entry adds six field/value pairs under its
									// batch prefix, for example D0T0F..D0T5V for the first one.
									// Only the text is URL-encoded, and the last pair carries the
									// collection position.
									urlstr += "&D" + apos + "T0F=4" + "&D" + apos + "T0V=" + URLEncodeData(((Annotation)objdocannot.GraphicalData).Text) + "&D" + apos + "T1F=6" + "&D" + apos + "T1V=" + ((Annotation)objdocannot.GraphicalData).Left 
										  + "&D" + apos + "T2F=7" + "&D" + apos + "T2V=" + ((Annotation)objdocannot.GraphicalData).Top + "&D" + apos + "T3F=8" + "&D" + apos + "T3V=" + ((Annotation)objdocannot.GraphicalData).Width 
										  + "&D" + apos + "T4F=9" + "&D" + apos + "T4V=" + ((Annotation)objdocannot.GraphicalData).Height + "&D" + apos + "T5F=POS" + "&D" + apos + "T5V=" + apos2;
									// apos is only advanced for entries actually written, so the
									// batch prefixes stay contiguous from D0.
									apos++;
								}
							}
						}
					}
					apos2++;
				}

				// With apos at 0 the batch holds nothing beyond the base pairs, and no request is
				// made.
				if (apos > 0)
				{
					// On an open failure the method returns before any reset, so the flags stay
					// set and the same changes go out on the next save.
					if (DataTransport.DbHTTPOpenHttpRequest(urlstr, ref wr, ref objstreamtorecv, ref strmrdr, ref strreason) == false)
					{
						LogMessage(strreason);
						MessageBox.Show(strreason, "Save Annotation Updates", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
				
					string strout = DataTransport.ReadURLStream(objstreamtorecv, "Save Annotation Updates", m_const_asc_name, ref strreason);
					if (strout == null)
					{
						MessageBox.Show(strreason, "Save Annotation Updates", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						// A read failure still clears the pending changes, as a reply without an
						// error does; only a true result from IsServerProcessError keeps them
						// pending.
						ResetAnnotationChanges();
					}
					else if (IsServerProcessError(strout, "Save Annotation Updates") == false) ResetAnnotationChanges();

					// The response, stream and reader opened above are released after the reply
					// has been read.
					DataTransport.DbHTTPCloseHttpRequest(ref wr, ref objstreamtorecv, ref strmrdr, ref strreason);
				}
			}

			private string URLEncodeData(string strin)
			{
				string strout = "";

				// The encoding follows the ini HTMLCharSet: "utf-8" in any letter case selects
				// UTF-8, and anything else uses Encoding.Default.
				if (string.Equals(m_dbinisettings.HTMLCharSet, "UTF-8", StringComparison.OrdinalIgnoreCase))
					strout = HttpUtility.UrlEncode(strin, Encoding.UTF8);
				else
					strout = HttpUtility.UrlEncode(strin, Encoding.Default);

				return strout;
			}

			private void CreateAnnotation(DocumentAnnotation objdocannot)
			{
				string urlstr = "";
				HttpWebResponse wr = null;
				Stream objstreamtorecv = null;
				StreamReader strmrdr = null;
				string strreason = "";

				// Same guard as SaveAnnotations, so a direct call before download does nothing.
				if (m_annotationsdownloaded == false) return;

			// Fields here are addressed as T0..T14 with no D prefix, because one request carries
			// exactly one annotation.
			urlstr = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "CREATEANNOTATION" + "&" + m_sidname + "=" + m_sidvalue + "&" + m_blobname + "=" + m_blobvalue;
			// Text, user, date, time and font name are URL-encoded.
			urlstr += "&" + "T0F=ARCH_USER" 		+ "&" + "T0V=" + URLEncodeData(((Annotation)objdocannot.GraphicalData).UserData)
				   +  "&" + "T1F=ARCH_DATE" 	+ "&" + "T1V=" + URLEncodeData(objdocannot.Date)
				   +  "&" + "T2F=BLOB" 			+ "&" + "T2V=" + m_blobvalue
				   +  "&" + "T3F=TYPE" 			+ "&" + "T3V=3"
				   +  "&" + "T4F=VALUE" 		+ "&" + "T4V=" + URLEncodeData(((Annotation)objdocannot.GraphicalData).Text)
				   +  "&" + "T5F=XPOS" 			+ "&" + "T5V=" + ((Annotation)objdocannot.GraphicalData).Left
				   +  "&" + "T6F=YPOS" 			+ "&" + "T6V=" + ((Annotation)objdocannot.GraphicalData).Top
				   +  "&" + "T7F=WIDTH" 		+ "&" + "T7V=" + ((Annotation)objdocannot.GraphicalData).Width 
				   +  "&" + "T8F=HEIGHT" 		+ "&" + "T8V=" + ((Annotation)objdocannot.GraphicalData).Height
				   +  "&" + "T9F=BACK_COLOUR" 	+ "&" + "T9V=" + DocumentAnnotations.ARGB2BGRValue(((Annotation)objdocannot.GraphicalData).BackColor)
				   +  "&" + "T10F=FORE_COLOUR" 	+ "&" + "T10V=" + DocumentAnnotations.ARGB2BGRValue(((Annotation)objdocannot.GraphicalData).ForeColor)
				   +  "&" + "T11F=TIME" 		+ "&" + "T11V=" + URLEncodeData(objdocannot.Time)
				   +  "&" + "T12F=FONT_NAME" 	+ "&" + "T12V=" + URLEncodeData(((Annotation)objdocannot.GraphicalData).FontName)
				   +  "&" + "T13F=FONT_SIZE" 	+ "&" + "T13V=" + ((Annotation)objdocannot.GraphicalData).FontSize
				   +  "&" + "T14F=PG_NO" 		+ "&" + "T14V=" + objdocannot.PageIdx;
					
			// On failure the entry stays dirty and new, so a later save posts it again.
			if (DataTransport.DbHTTPOpenHttpRequest(urlstr, ref wr, ref objstreamtorecv, ref strmrdr, ref strreason) == false)
			{
				LogMessage(strreason);
				MessageBox.Show(strreason, "Save New Annotation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
				
			string strout = DataTransport.ReadURLStream(objstreamtorecv, "Save New Annotation", m_const_asc_name, ref strreason);
			// Only this annotation's flags are cleared: the save loop that calls this goes on with
			// the other changes.
			if (strout == null)
			{
				MessageBox.Show(strreason, "Save New Annotation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				objdocannot.IsDirty = objdocannot.IsNew = false;
			}
			else if (IsServerProcessError(strout, "Save New Annotation") == false) objdocannot.IsDirty = objdocannot.IsNew = false;

			// The HTTP objects are closed whichever way the reply was judged.
			DataTransport.DbHTTPCloseHttpRequest(ref wr, ref objstreamtorecv, ref strmrdr, ref strreason);
			}

			private void ResetAnnotationChanges()
			{
				// Walking from the end means a Remove only shifts entries that were already
				// visited.
				for (int j = m_annotations.Annotations.Count - 1; j >= 0; j--)
				{
					var objdocannot = (DocumentAnnotation) m_annotations.Annotations[j];

					if (objdocannot.IsDirty)
					{
						if (objdocannot.IsDeleted)
						{
							// A dirty deleted entry leaves the collection, so a list rebuild no
							// longer shows it.
							m_annotations.Annotations.Remove(objdocannot);
						}
						else
						{
							// Other dirty entries keep their data and just lose all three flags,
							// which makes them ordinary saved entries.
							objdocannot.IsDirty = false;
							objdocannot.IsNew = false;
							objdocannot.IsDeleted = false;
						}
					}
				}
			}
			
			// toolbar
			private void tbbtnAnnotationTable_Click(object sender, EventArgs e)
			{
				// The new checked state is read by SetAnnotationTextListControls, so it must be
				// toggled first; the viewers are then resized to the panel that remains.
				tbbtnAnnotationTable.Checked = !tbbtnAnnotationTable.Checked;
				SetAnnotationTextListControls(true);
				SizeDbViewers();
			}

			// spliter
			private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
			{
				SizeDbViewers();
			}

			// annotation list
			private void lvAnnotations_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
			{
				// Width changes raised while the control is still loading are not written, so
				// layout during setup does not overwrite saved widths.
				if (m_bloaded == true)
				{
					SaveColumnsToRegistry();
				}
			}

			private void SaveColumnsToRegistry()
			{
				string strregkey = "HKEY_CURRENT_USER\\Software\\ElviRa\\DbWebQ\\MainForm\\AnnotationListColumns\\";

				// The five columns are saved by fixed position, so any other column count skips
				// saving altogether.
				if (lvAnnotations.Columns.Count != 5) return;

				// Values are named "<column>_Width", for example "AnnotIndex_Width" for column 0.
				string strsettingname = "AnnotIndex";
				string strname = strsettingname + "_Width";
				ColumnHeader objcol = lvAnnotations.Columns[0];
				RegEdit.SaveSetting(strregkey, strname, objcol.Width);

				strsettingname = "Date";
				strname = strsettingname + "_Width";
				objcol = lvAnnotations.Columns[1];
				RegEdit.SaveSetting(strregkey, strname, objcol.Width);

				strsettingname = "Time";
				strname = strsettingname + "_Width";
				objcol = lvAnnotations.Columns[2];
				RegEdit.SaveSetting(strregkey, strname, objcol.Width);

				strsettingname = "UserName";
				strname = strsettingname + "_Width";
				objcol = lvAnnotations.Columns[3];
				RegEdit.SaveSetting(strregkey, strname, objcol.Width);

				strsettingname = "Description";
				strname = strsettingname + "_Width";
				objcol = lvAnnotations.Columns[4];
				RegEdit.SaveSetting(strregkey, strname, objcol.Width);
			}

			private void mnuitAnnotEdit_Click(object sender, EventArgs e)
			{
				EditAnnotation();
			}

			private void EditAnnotation()
			{
				int apos;
				string membertext;

				if (lvAnnotations.SelectedItems.Count == 0) return;
				ListViewItem objlstviewitem = lvAnnotations.SelectedItems[0];
				int nrow = objlstviewitem.Index;
				// The item's Tag holds the annotation's index in m_annotations.Annotations, while
				// nrow is its row in the list, used to reselect it after the rebuild.
				if (int.TryParse(objlstviewitem.Tag.ToString(), out apos) == false) return;

				if (apos > m_annotations.Annotations.Count) return;

				DocumentAnnotation objdocannot = m_annotations.Annotations[apos];
				membertext = ((Annotation)objdocannot.GraphicalData).Text;

				DialogResult dlgresult = InputBox("Note", "Enter Text", ref membertext);
				if (dlgresult != DialogResult.OK) return;
				// Cancelling the dialog or clearing the text leaves the annotation untouched.
				if (membertext == "") return;

				((Annotation)objdocannot.GraphicalData).Text = membertext;
				// Only IsDirty is set, so an existing entry goes out as an update in the batch,
				// and one still flagged new goes through CreateAnnotation.
				objdocannot.IsDirty = true;

				// Saving first lets the rebuilt list show the result of the save.
				SaveAnnotations();
				RefreshVisibleAnnotListView();
				SelectAnnotationInLv(nrow);
			}

			private void mnuitAnnotDelete_Click(object sender, EventArgs e)
			{
				DeleteAnnotation();
			}

			private void DeleteAnnotation()
			{
				int apos;

				if (lvAnnotations.SelectedItems.Count == 0) return;
				ListViewItem objlstviewitem = lvAnnotations.SelectedItems[0];
				int nrow = objlstviewitem.Index;
				if (int.TryParse(objlstviewitem.Tag.ToString(), out apos) == false) return;

				if (apos > m_annotations.Annotations.Count) return;
				DocumentAnnotation objdocannot = m_annotations.Annotations[apos];
				objdocannot.IsDirty = true;
				// Both flags are needed: SaveAnnotations sends DEL only for entries that are dirty
				// and deleted.
				objdocannot.IsDeleted = true;

				// Once the save succeeds, ResetAnnotationChanges removes the entry from the
				// collection, so the rebuilt list is one row shorter.
				SaveAnnotations();
				RefreshVisibleAnnotListView();
				// The row that took the deleted one's place is selected. After the refresh the
				// list may be shorter, so the selection moves to the last remaining row. If the
				// list is empty, nrow becomes -1 and nothing is selected.
				if (nrow >= lvAnnotations.Items.Count) nrow = lvAnnotations.Items.Count - 1;
				if (nrow < 0) return;
				SelectAnnotationInLv(nrow);
			}

			private void SelectAnnotationInLv(int ntag)
			{
				if (lvAnnotations.Items.Count > 0)
				{
					// An index past the last row is ignored, so a stale row number selects
					// nothing.
					if (ntag < lvAnnotations.Items.Count)
					{
						lvAnnotations.Items[ntag].Selected = true;
						lvAnnotations.Items[ntag].EnsureVisible();
					}
				}
			}

		private void tbbtnFrontBack_Click(object sender, EventArgs e)
		{
			bool broundtrip = false;
			var npos = 0;
			bool old = tbbtnFrontBack.Checked;

			// The page is looked up from the current side position; with no page there is nothing
			// to flip.
			Page objpage = m_pages.GetPageBySidePosition(m_pagepos, ref broundtrip);
			if (objpage == null) return;

	        // Unchecked means the front is shown, so the target state is the opposite of the
	        // current check.
	        bool newfrontbackstate = !tbbtnFrontBack.Checked;

		    if (newfrontbackstate)
			{
				// A page with no back name has no back side to show, so the button stays unchecked
				// and the front position is used. For example, pressing it on a front-only page
				// reloads the front.
				if (string.IsNullOrEmpty(objpage.BackName) == true)
				{
					newfrontbackstate = false;
					npos = objpage.FrontPosition;
				}
				else npos = objpage.BackPosition;
			}
			else npos = objpage.FrontPosition;

			tbbtnFrontBack.Checked = newfrontbackstate;
			if (GotoPage(npos) == true)
			{
				m_pagepos = npos;
				SetToolbarStatus();
				DisplayGraphicalAnnotations(m_pagepos);
			}
			else tbbtnFrontBack.Checked = old;

			// Sizing, button image and annotation mode are refreshed whether or not the page
			// changed.
			FixSizeDbViewer1();
			FixSizeDbViewer2();
			SetFrontBackImage();
			SetAnnotationMode();
			FitWidthToNavigated();
		}

			private void SetFrontBackImage()
			{
				// Image 1 marks the back side and image 0 the front.
				if (tbbtnFrontBack.Checked == true) tbbtnFrontBack.Image = imageList1.Images[1];
				else tbbtnFrontBack.Image = imageList1.Images[0];
			}

			private void tbbtnViewDuplex_Click(object sender, EventArgs e)
			{
				tbbtnViewDuplex.Checked = !tbbtnViewDuplex.Checked;

				// The current position is reloaded so that the new duplex state takes effect at
				// once.
				GotoPage(m_pagepos);
				SetToolbarStatus();
				DisplayGraphicalAnnotations(m_pagepos);
				FixSizeDbViewer1();
				FixSizeDbViewer2();
				// The state is stored as the text "True" or "False".
				RegEdit.SaveSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "ViewDuplex", tbbtnViewDuplex.Checked.ToString());
				SetAnnotationMode();
				FitWidthToNavigated();
			}

			// display

			private void uctlViewer_Resize(object sender, EventArgs e)
			{
				SizeDbViewers();
			}

			private void SizeDbViewers()
			{
				// A docked viewer is sized by its container, so only an undocked first viewer is
				// sized by hand; the second is sized only while visible.
				if (dbBlobDisplay1 != null) if (dbBlobDisplay1.Dock == DockStyle.None) SizeDbViewer1();
				if (dbBlobDisplay2 != null) if (dbBlobDisplay2.Visible == true) SizeDbViewer2();
			}

			// context menu

			private void mnuitAnnotExport_Click(object sender, EventArgs e)
			{
				// The temporary file is placed under a folder named after the blob, so exports of
				// different documents are kept apart.
				string filename = FileHandler.GetTempFileName("annots", ".txt", "DbWebQ\\" + m_blobvalue);
				int nindex = 1;
				string strout = "";
				string strline;

				// Deleted entries are skipped and the exported numbering stays contiguous from 1,
				// so it can differ from collection positions.
				foreach (DocumentAnnotation objdocannot in m_annotations.Annotations)
				{
					if (objdocannot.IsDeleted == false)
					{
						// Fields are quoted, and quotes inside the note text are doubled.
						strline = nindex + ",\"" + ((Annotation)objdocannot.GraphicalData).Date + "\",\"" + ((Annotation)objdocannot.GraphicalData).Time + "\",\"" + ((Annotation)objdocannot.GraphicalData).UserData + "\",\"" + ((Annotation)objdocannot.GraphicalData).Text.Replace("\"", "\"\"") + "\"";
						strout += (strline + "\r\n");
						nindex++;
					}
				}

				try
				{
					using (TextWriter objtextwriter = File.CreateText(filename))
					{
						// strout already ends in CRLF, so WriteLine leaves one blank line at the
						// end of the file.
						objtextwriter.WriteLine(strout);
					}
				}
				catch (Exception Ex)
				{
					MessageBox.Show(Ex.ToString(), "Export Annotations", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				try
				{
					var objprocess = new Process();

					// A process started with a text file as its file name is handed to the shell,
					// which opens it with the program associated with .txt files.
					objprocess.StartInfo.FileName = filename;
					objprocess.Start();
				}
				catch (Exception Ex)
				{
					MessageBox.Show(Ex.ToString(), "Export Annotations", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}

			// logging
			private void LogDbIniSettings()
			{
				string strout = "";
				int ndebug = RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "debug", 0);

				// Nothing is written unless the debug registry value is nonzero.
				if (ndebug == 0) return;
				string filename = FileHandler.GetTempFileName("DbIni", ".txt", "DbWebQ");
				if (filename == null) return;

				strout += "View duplex:" + m_dbinisettings.ViewDuplex + "\r\n";
				strout += "Links enabled:" + m_dbinisettings.LinksEnabled + "\r\n";
				strout += "Email enabled:" + m_dbinisettings.EmailEnabled + "\r\n";
				strout += "Email type:" + m_dbinisettings.EmailType + "\r\n";
				strout += "Email multi tiffs:" + m_dbinisettings.EmailMultiPageTiffs + "\r\n";
				strout += "Email lookup enabled:" + m_dbinisettings.EmailLookupEnabled + "\r\n";
				strout += "Email to PDF:" + m_dbinisettings.EmailToPDF + "\r\n";
				strout += "Fax enabled:" + m_dbinisettings.FaxEnabled + "\r\n";
				strout += "Fax type:" + m_dbinisettings.FaxType + "\r\n";
				strout += "Fax lookup enabled:" + m_dbinisettings.FaxLookupEnabled + "\r\n";
				strout += "Printing enabled:" + m_dbinisettings.PrintEnabled + "\r\n";
				strout += "Printer name:" + m_dbinisettings.PrintImagePrinter + "\r\n";
				strout += "Printing method:" + m_dbinisettings.PrintImageType + "\r\n";
				strout += "Display annotation header:" + m_dbinisettings.AnnotationHeader + "\r\n";
				strout += "Auto display annotations:" + m_dbinisettings.AnnotationsDisplay + "\r\n";
				strout += "Graphical annotations:" + m_dbinisettings.AnnotationsGraphical + "\r\n";
				strout += "Annotation font size:" + m_dbinisettings.AnnotationsFontSize + "\r\n";
				strout += "old fax:" + m_dbinisettings.OldFaxClient + "\r\n";

				try
				{
					// CreateText replaces any earlier file, so only the settings from the latest
					// call are kept; write errors are ignored.
					using (TextWriter objtextwriter = File.CreateText(filename))
					{
						objtextwriter.WriteLine(strout);
					}
				}
				catch
				{
				}
			}

			private void LogMessage(string message)
			{
				string filename = FileHandler.GetTempFileName("DbWebQ", ".log", "DbWebQ");
				if (filename == null) return;
				// The file name is obtained before the debug check, and logging stops quietly if
				// either step fails.
				int ndebug = RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "debug", 0);

				if (ndebug == 0) return;
				DateTime now = DateTime.Now;
				CultureInfo britishculture = null;
				// If the en-GB culture cannot be created, the empty name gives the invariant
				// culture for the timestamp.
				try { britishculture = CultureInfo.CreateSpecificCulture("en-GB"); } catch { britishculture = CultureInfo.CreateSpecificCulture(""); }
				string strdate = now.ToString("dd/MM/yyyy hh:mm:ss", britishculture);

				try
				{
					// Each call appends one line, timestamp first, and write errors are ignored so
					// logging never interrupts the caller.
					File.AppendAllText(filename, strdate + " " + message + "\r\n");
				}
				catch (Exception)
				{
				}
			}

			private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
			{
			}

			// find text
			private void tbbtnFindText_Click(object sender, EventArgs e)
			{
				FindText();
			}

			private void FindText()
			{
				var find = new frmFind();

				// The search starts at the caret or the start of the current selection.
				m_findtextindex = rtxtBlobDisplay.SelectionStart;

				// Without a selection the previous search text is offered; otherwise the selected
				// text is offered with its spaces trimmed.
				if (rtxtBlobDisplay.SelectedText == string.Empty)
					find.FindValue = m_findtext;
				else
					find.FindValue = rtxtBlobDisplay.SelectedText.Trim();

				// The dialog raises _findNext for every search it asks for, and each one runs
				// against the text view while the dialog is open modally.
				find._findNext += new Common.FindNext(find_findNext);
				find.ShowDialog();
				find.Dispose();
			}

			private void find_findNext(string findText, bool isMatchWholeWord, bool isMatchCase, ref bool isFound)
			{
				int index = -1;

				// isFound starts false, so every early return reports no match, and the text is
				// remembered for the next time the dialog opens.
				isFound = false;
				m_findtext = findText;

				// An empty text ends the search as text that is not found does.
				if (findText.Length == 0 || findText.Length > rtxtBlobDisplay.Text.Length)
					return;

				RichTextBoxFinds searchOptions = RichTextBoxFinds.None;

				if (isMatchCase)
					searchOptions = RichTextBoxFinds.MatchCase;

				if (isMatchWholeWord)
					searchOptions |= RichTextBoxFinds.WholeWord;

				// The search runs from the stored position to the end of the text and never wraps
				// around to the start.
				index = rtxtBlobDisplay.Find(findText, m_findtextindex, rtxtBlobDisplay.Text.Length, searchOptions);

				if (index != -1)
				{
					// A match on the text that is already selected would find the same spot again,
					// so the start moves on by one and the search repeats. For example, with
					// "abcabc" and "abc" selected at 0, the second search finds 3.
					if ((rtxtBlobDisplay.SelectionLength > 0) &&
						(index == rtxtBlobDisplay.SelectionStart))
					{
						if (m_findtextindex < (rtxtBlobDisplay.Text.Length - 1))
						{
							m_findtextindex = m_findtextindex + 1;
							index = rtxtBlobDisplay.Find(findText, m_findtextindex, rtxtBlobDisplay.Text.Length, searchOptions);
						}
					}
				
					if (index != -1)
					{
						rtxtBlobDisplay.Select(index, findText.Length);
						rtxtBlobDisplay.ScrollToCaret();

						isFound = true;
						// The next search begins just after this match, at index plus length.
						m_findtextindex = index + findText.Length;
					}
				}

				// Focus goes back to the text view so the selection is visible while the dialog
				// stays open.
				rtxtBlobDisplay.Focus();
			}

			// timers

			private void timer2_Tick(object sender, EventArgs e)
			{
				// Disabling first makes the tick run only once for each time the timer is enabled.
				timer2.Enabled = false;

				// show annotations window and set its splitter position
				splitContainer1.Panel2Collapsed = false;
				lvAnnotations.Visible = true;

				// The default leaves 80 pixels besides the toolbar for the list; with a client
				// height of 600 and a toolbar of 25 it is 495.
				int nsplitterdistance = this.ClientRectangle.Height - tbDisplay.Height - 80;
				int ntmp = RegEdit.GetSetting("HKEY_CURRENT_USER\\Software\\ElviRa\\DbWebQ\\MainForm", "Splitter1", nsplitterdistance);

				try
				{
					// An out-of-range stored distance makes the SplitterDistance setter throw, and
					// the catch then keeps the current position.
					splitContainer1.SplitterDistance = RegEdit.GetSetting("HKEY_CURRENT_USER\\Software\\ElviRa\\DbWebQ\\MainForm", "Splitter1", ntmp);
				}
				catch
				{
				}
			}

			/// <summary>
			/// The list of annotations is shown while annotations are displayed and either the
			/// Annotation Table is checked or they are not drawn on the image. timer2 shows it once
			/// the layout has settled; false hides it.
			/// </summary>
			private void SetAnnotationTextListControls(bool bshow)
			{
				if (bshow && tbbtnDisplayAnnotations.Checked && AnnotationsEnabled()
					&& (tbbtnAnnotationTable.Checked || !GraphicalAnnotationsMode()))
				{
					// The list is filled before the timer is enabled, so it already holds its rows
					// when timer2 shows it.
					UpdateAnnotListView();
					timer2.Enabled = true;
					return;
				}
				timer2.Enabled = false;
				lvAnnotations.Visible = false;
				splitContainer1.Panel2Collapsed = true;
			}

			/// <summary>
			/// Rebuilds the list only while it is to be shown.
			/// </summary>
			private void RefreshVisibleAnnotListView()
			{
				// A running timer2 means the list is about to appear, so it is rebuilt then as
				// well.
				if (lvAnnotations.Visible || timer2.Enabled) UpdateAnnotListView();
			}

			/// <summary>
			/// One-shot: fits the first side again once the host has laid out the control.
			/// </summary>
			private void timer1_Tick(object sender, EventArgs e)
			{
				// Disabling the timer on entry makes the resize happen only once.
				timer1.Enabled = false;
				FixSizeDbViewer1();
				FixSizeDbViewer2();
				FitWidthToNavigated();
			}

			/// <summary>
			/// The user's choice saved by Options wins over the ini AnnotationsPrint default.
			/// </summary>
			private void ReadAnnotationsPrint()
			{
				bool bprint;
				// The ini value, as text, is the registry default, so a missing entry yields the
				// ini value and an unreadable one falls back to it too.
				string strval = RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "PrintAnnotations", m_dbinisettings.AnnotationsPrint.ToString());
				if (bool.TryParse(strval, out bprint)) m_gbPrintAnnotations = bprint;
				else m_gbPrintAnnotations = m_dbinisettings.AnnotationsPrint;
			}

			// method to call option form public properties
			private void tbbtnOptions_Click(object sender, EventArgs e)
			{
				Options();
			}

			private void Options()
			{
				var options = new frmOptions();

				// The dialog gets copies of the current settings; only AnnotationsPrint is read
				// back afterwards.
				options.AnnotationsEnabled = AnnotationsEnabled();
				options.FaxEnabled = m_dbinisettings.FaxEnabled;
				options.FaxLookupEnabled = m_dbinisettings.FaxLookupEnabled;
				options.FaxType = m_dbinisettings.FaxType;
				options.EmailEnabled = m_dbinisettings.EmailEnabled;
				options.EmailLookupEnabled = m_dbinisettings.EmailLookupEnabled;
				options.EmailType = m_dbinisettings.EmailType;
				options.PrintEnabled = m_dbinisettings.PrintEnabled;
				options.PrintType = m_dbinisettings.PrintImageType;
				options.PrintPrinter = m_dbinisettings.PrintImagePrinter;
				options.AnnotationHeader = m_dbinisettings.AnnotationHeader;
				options.AnnotationsDisplay = m_dbinisettings.AnnotationsDisplay;
				options.AnnotationsFontSize = m_dbinisettings.AnnotationsFontSize;
				options.AnnotationsGraphical = m_dbinisettings.AnnotationsGraphical;
				options.AnnotationsPrint = m_gbPrintAnnotations;
				options.LinksEnabled = m_dbinisettings.LinksEnabled;

				options.ShowDialog();

				// The printing choice is kept and stored only when the dialog is confirmed with
				// OK.
				if (options.OKClicked)
				{
					m_gbPrintAnnotations = options.AnnotationsPrint;
					RegEdit.SaveSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "PrintAnnotations", m_gbPrintAnnotations.ToString());
				}

				options.Dispose();
			}

			protected override void Dispose(bool disposing)
			{
				// Designer components are released only on an explicit dispose, not during
				// finalization.
				if (disposing && (components != null))
				{
					components.Dispose();
				}

				base.Dispose(disposing);
			}

			#endregion
	}

}
