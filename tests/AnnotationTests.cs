/*
 * Drives the image viewer's annotation features through ViewerHarness against blob 1001, whose
 * annotations file holds records separated by form feeds, and checks both what the viewer shows
 * and what ends up in that file. Stored reads the file back after each server round trip. Enter
 * answers the Note input box the viewer opens. Drag fakes a left-button drag by invoking the
 * picture box's private mouse handlers. Each test opens the document and turns annotations on
 * before it uses the create, list, edit or delete commands.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbImageViewer;
using Xunit;

public class AnnotationTests
{
    /// <summary>
    /// Splitting on the form feed makes the array length the number of stored annotations, with one
    /// record per element in file order.
    /// </summary>
    static string[] Stored(ViewerHarness h)
    {
        return File.ReadAllText(Path.Combine(h.Data, "blobs/1001.annotations")).Split('\f');
    }

    // Answers an input box with the given text.
    static System.Func<Form, bool> Enter(string text)
    {
        // Any form not titled Note is left alone and reported as unanswered. For the Note box, the
        // answer fills the first text box and clicks OK.
        return form =>
        {
            if (form.Text != "Note") return false;
            form.Controls.OfType<TextBox>().First().Text = text;
            form.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            return true;
        };
    }

    static void Drag(uctlImageViewer display, int x1, int y1, int x2, int y2)
    {
        // Reflection reaches the private picture box and its handlers, so the drag runs the same
        // handler code a real mouse would, with the picture box passed as sender.
        object picture = typeof(uctlImageViewer).GetField("picViewer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(display);
        foreach (var step in new[] { new { Name = "picViewer1_MouseDown", X = x1, Y = y1 }, new { Name = "picViewer1_MouseMove", X = x2, Y = y2 }, new { Name = "picViewer1_MouseUp", X = x2, Y = y2 } })
            typeof(uctlImageViewer).GetMethod(step.Name, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(display, new object[] { picture, new MouseEventArgs(MouseButtons.Left, 1, step.X, step.Y, 0) });
        // Lets queued window messages run, so work started by the mouse-up, such as the input box,
        // finishes before the caller checks the file.
        ViewerHarness.Pump();
    }

    [Fact]
    public void DownloadedAnnotationsAreDrawnOnTheirPage()
    {
        using (var h = new ViewerHarness())
        {
            // A character split between two reads of the reply comes through whole.
            string file = Path.Combine(h.Data, "blobs/1001.annotations"), text = File.ReadAllText(file);
            // This is the UTF-8 byte count of everything up to and including the 6 characters of
            // VALUE:. Padding with 2047 minus that many x's ends the prefix at byte 2047, so the
            // two bytes of é fall at offsets 2047 and 2048.
            int value = System.Text.Encoding.UTF8.GetByteCount(text.Substring(0, text.IndexOf("VALUE:") + 6));
            string note = new string('x', 2047 - value) + "\u00e9 OK";
            // The \\n in the search text is the literal backslash-n stored in the file, so this
            // replaces the first-page annotation's whole value.
            File.WriteAllText(file, text.Replace("Checked against order\\nOK", note));
            h.Open("1001", "2", "3");
            h.Click("tbbtnDisplayAnnotations");
            var display = h.Field<uctlImageViewer>("dbBlobDisplay1");
            Assert.Equal(new[] { note }, display.Annotations.Select(a => a.Text));
            // After Next only the page-2 annotation is listed, which shows that Annotations holds
            // only the current page's notes.
            h.Click("tbbtnNext");
            Assert.Equal(new[] { "Signature missing" }, display.Annotations.Select(a => a.Text));
        }
    }

    [Fact]
    public void CreatedAnnotationReachesTheServerAndComesBackOnReload()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            h.Click("tbbtnDisplayAnnotations");
            h.Click("tbbtnCreateAnnotation");
            // The answer is set before Drag because the Note box opens while the drag is being
            // handled.
            h.Answer = Enter("New note");
            Drag(h.Field<uctlImageViewer>("dbBlobDisplay1"), 100, 100, 400, 400);
            // The file starts with three records (deleting one in the list test leaves two), so a
            // fourth record means the new note was sent and appended last.
            Assert.Equal(4, Stored(h).Length);
            Assert.Contains("VALUE:New note", Stored(h)[3]);
            Assert.Contains("PG_NO:1", Stored(h)[3]);
            // Reopening reloads from the file, so the note has to come back from storage rather
            // than from the viewer's memory.
            h.Open("1001", "2", "3");
            h.Click("tbbtnDisplayAnnotations");
            Assert.Contains("New note", h.Field<uctlImageViewer>("dbBlobDisplay1").Annotations.Select(a => a.Text));
        }
    }

    [Fact]
    public void ListShowsTheKeptAnnotationsAndEditAndDeleteReachTheServerByPosition()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            h.Click("tbbtnDisplayAnnotations");
            h.Click("tbbtnAnnotationTable");
            var list = h.Field<ListView>("lvAnnotations");
            // The list's right-click menu is the one whose edit and delete items are clicked
            // below.
            Assert.Same(h.Field<ContextMenuStrip>("mnurcAnnotLv"), list.ContextMenuStrip);
            // The zero-size second annotation is dropped from the list but keeps its index.
            Assert.Equal(new[] { "0", "2" }, list.Items.Cast<ListViewItem>().Select(i => (string)i.Tag));

            // Item 1 carries tag 2, so this edit has to rewrite record 2 in the file, not record
            // 1.
            list.Items[1].Selected = true;
            h.Answer = Enter("Signature found");
            h.Click("mnuitAnnotEdit");
            Assert.Contains("VALUE:Signature found", Stored(h)[2]);
            // The selection has to survive the list being rebuilt after the edit.
            Assert.True(list.Items[1].Selected);

            list.Items[0].Selected = true;
            h.Click("mnuitAnnotDelete");
            // Deleting item 0, tagged 0, removes the first record and leaves two.
            Assert.Equal(2, Stored(h).Length);
            Assert.DoesNotContain("Checked against order", string.Join("", Stored(h)));

            // A new annotation whose creation has not gone through yet goes with a later edit.
            var pending = h.Field<DbWebQViewer.DocumentAnnotations>("m_annotations").Annotations[0];
            // This revives the just-deleted first annotation as new and changed, so the next edit
            // sends it again and the file grows from two records to three.
            pending.IsNew = pending.IsDirty = true;
            pending.IsDeleted = false;
            list.Items[0].Selected = true;
            h.Answer = Enter("Signature checked");
            h.Click("mnuitAnnotEdit");
            Assert.Equal(3, Stored(h).Length);
            Assert.Contains("VALUE:Signature checked", Stored(h)[1]);
        }
    }
}
