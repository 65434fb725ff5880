/*
 * Each test rebuilds a filelist folder beside the test program, opens frmPublish, clicks its
 * publish button, then reads update.xml from that folder. A timer closes the modal success box so
 * the click returns. The checks cover the file count, versions, relative paths and sizes, and that
 * a second publish replaces the entries.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using erp.Server;
using Xunit;

public class PublishTests
{
    static readonly string Dir = Application.StartupPath;

    // Files to publish: a.txt, sub/b.txt and a copy of the built program as sub/lms.exe.
    static void MakeFileList()
    {
        string list = Path.Combine(Dir, "filelist");
        // Deleting leftovers keeps the expected count at exactly three files.
        if (Directory.Exists(list)) Directory.Delete(list, true);
        Directory.CreateDirectory(Path.Combine(list, "sub"));
        File.WriteAllText(Path.Combine(list, "a.txt"), "hello");
        File.WriteAllText(Path.Combine(list, "sub", "b.txt"), "b");
        // The copy keeps the built assembly's file version, which is checked later as the version
        // attribute of lms.exe.
        File.Copy(typeof(frmPublish).Assembly.Location, Path.Combine(list, "sub", "lms.exe"));
    }

    // Clicks 发布 on a shown form; a timer closes the modal 发布成功！ box.
    static frmPublish Publish()
    {
        var form = new frmPublish();
        form.Show();
        // The modal box runs its own message loop, which still fires these ticks while
        // PerformClick blocks.
        var timer = new Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms)
                if (!(f is frmPublish)) { timer.Stop(); f.Close(); break; }
        };
        timer.Start();
        ((Button)form.Controls["btnPublish"]).PerformClick();
        timer.Dispose();
        return form;
    }

    static XmlDocument Saved()
    {
        var doc = new XmlDocument();
        doc.Load(Path.Combine(Dir, "update.xml"));
        return doc;
    }

    [Fact]
    public void PublishListsEveryFileAndClosesTheForm()
    {
        MakeFileList();
        Assert.True(Publish().IsDisposed);
        var update = Saved().DocumentElement;
        Assert.Equal("3", update.GetAttribute("count"));
        string version = System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(frmPublish).Assembly.Location).FileVersion;
        Assert.Equal(version, update.GetAttribute("version"));
        var b = (XmlElement)update.SelectSingleNode("fileList/file[@name='b.txt']");
        Assert.Equal("sub" + Path.DirectorySeparatorChar + "b.txt", b.GetAttribute("virname"));
        // b.txt holds one byte, so its size is 1.
        Assert.Equal("1", b.GetAttribute("size"));
        Assert.Equal("a.txt", ((XmlElement)update.SelectSingleNode("fileList/file[@name='a.txt']")).GetAttribute("virname"));
        Assert.Equal(version, ((XmlElement)update.SelectSingleNode("fileList/file[@name='lms.exe']")).GetAttribute("version"));
    }

    [Fact]
    public void SecondPublishReplacesTheFirst()
    {
        MakeFileList();
        Publish();
        Publish();
        var update = Saved().DocumentElement;
        Assert.Equal("3", update.GetAttribute("count"));
        // Counting the file nodes catches entries appended beneath a rewritten count attribute.
        Assert.Equal(3, update.SelectNodes("fileList/file").Count);
    }
}
