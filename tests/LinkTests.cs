using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class LinkTests
{
    [Fact]
    public void LinksFileFillsTheComboInOrderAndNavigateOpensTheSearch()
    {
        // A fresh file name per run, so a URL left over from another run can't be read.
        string outbox = Path.Combine(Path.GetTempPath(), "dbwebq-browser-" + Guid.NewGuid().ToString("N") + ".txt");
        Environment.SetEnvironmentVariable("IEXPLORE_OUTBOX", outbox);
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            var combo = h.Field<ToolStripComboBox>("tbcbLinks");
            Assert.Equal(new[] { "Account statements", "Purchase orders" }, combo.Items.Cast<string>());
            // Index 1 is the second entry, "Purchase orders", whose search is for DOCID ORDERS.
            combo.SelectedIndex = 1;
            h.Click("tbbtnLinkNavigate");
            for (int i = 0; i < 100 && !File.Exists(outbox); i++) ViewerHarness.Pump();
            Assert.Equal(h.Host + "/dbwebq?DbQCMD=SEARCH&DOCID=ORDERS&SID=0123456789tester&S0F=0&S0O=EQ&S0V=5001&PAGEIDX=1", File.ReadAllText(outbox).Trim());
        }
    }

    [Fact]
    public void LinkControlsFollowTheCountAndTheSetting()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1002", "255", "0");
            Assert.False(h.Field<ToolStripComboBox>("tbcbLinks").Enabled);
            h.Setting("LinksEnabled", "false");
            h.Open("1001", "2", "3");
            Assert.False(h.Field<ToolStripComboBox>("tbcbLinks").Visible);
        }
    }

    [Fact]
    public void LinksFileWithABadCountIsRefused()
    {
        using (var h = new ViewerHarness())
        {
            string links = Path.Combine(h.Data, "blobs/1001.links");
            // Raising the declared count from 2 to 3 makes it disagree with the two entries that
            // follow.
            File.WriteAllText(links, File.ReadAllText(links).Replace("NUM_LINKS:2", "NUM_LINKS:3"));
            h.Open("1001", "2", "3");
            Assert.Contains(h.Messages, m => m.Contains("Failed to interpret links data"));
        }
    }
}
