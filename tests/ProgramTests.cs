/*
 * Covers opening an archive given at startup, header parsing and the refusal of other files, the
 * text viewer's encoding switch, and settings persistence. InFolder removes the settings file
 * before each test, so a fresh Settings starts empty of earlier values. What SaveSettings or
 * closing Main writes is then read back through a new Settings.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PboView;
using Xunit;

public class ProgramTests : InFolder
{
    [Fact]
    public void StartWithArchiveOpensIt()
    {
        // Entries are written b.txt first, and the list must still show a.sqf first.
        string path = TestArchive.Write(Path.Combine(dir, "a.pbo"), "", "b.txt", "bb", "a.sqf", "a");
        using (var main = new Main(new[] { path }))
        {
            Assert.Equal(new[] { "a.sqf", "b.txt" }, TestArchive.Names(main));
            // The label is the path followed by the entry count in parentheses.
            Assert.Equal(path + " (2)", TestArchive.Find<ToolStripItem>(main, "LabelFile").Text);
            Assert.True(TestArchive.Find<ToolStripItem>(main, "BtnExtractAll").Enabled);
        }
        // A missing archive does not throw here; the list stays empty and the archive buttons are
        // disabled.
        using (var main = new Main(new[] { Path.Combine(dir, "missing.pbo") }))
        {
            Assert.Empty(TestArchive.Names(main));
            foreach (string button in new[] { "BtnExtractAll", "BtnExtract", "BtnView" })
                Assert.False(TestArchive.Find<ToolStripItem>(main, button).Enabled);
        }
    }

    [Fact]
    public void ArchiveIsReadAndOtherFilesAreRefused()
    {
        string path = TestArchive.Write(Path.Combine(dir, "a.pbo"), "my\\mod", "one.txt", "12345", "two.txt", "abc");
        PBO pbo = new PBO(path);
        Assert.Equal("my\\mod", pbo.Prefix);
        Assert.Equal(2, pbo.Collection.Count);
        Assert.Equal("one.txt", pbo.Collection[0].FileName);
        Assert.Equal("two.txt", pbo.Collection[1].FileName);
        Assert.Equal(5, pbo.Collection[0].Size);
        Assert.Equal(TestArchive.Stamp, pbo.Collection[1].DataTimeStamp);
        // Data is laid out back to back in header order, so two.txt starts 5 bytes after
        // DataBegin.
        Assert.Equal(pbo.DataBegin + 5, pbo.Collection[1].Offset);
        // The data totals 5 + 3 = 8 bytes and ends the file, so one.txt starts 8 bytes before the
        // end.
        Assert.Equal(new FileInfo(path).Length - 8, pbo.Collection[0].Offset);

        // Key/value pairs after the prefix are skipped up to the empty key that ends them.
        pbo = new PBO(TestArchive.Write(Path.Combine(dir, "b.pbo"), "my\\mod\0product\0game", "one.txt", "12345"));
        Assert.Equal("my\\mod", pbo.Prefix);
        Assert.Equal("one.txt", Assert.Single(pbo.Collection).FileName);

        string other = Path.Combine(dir, "other.pbo");
        // A zero byte ends the first string early, and the file lacks the archive signature.
        File.WriteAllBytes(other, Encoding.ASCII.GetBytes("not an archive\0 but some text of fifty bytes or more"));
        Exception e = Assert.ThrowsAny<Exception>(() => new PBO(other));
        Assert.Equal("It seems that it isn't ArmA pbo", e.Message);
    }

    [Fact]
    public void ViewShowsTextInTheChosenEncoding()
    {
        // The non-ASCII letters are stored as UTF-8 by the archive writer.
        string text = "x = \"Grüße\";";
        ViewPbo.FPbo = new PBO(TestArchive.Write(Path.Combine(dir, "a.pbo"), "", "init.sqf", text));
        using (var view = new PboView.View(0))
        {
            view.Show();
            Assert.Equal("init.sqf", view.Text);
            TextBox edit = TestArchive.Find<TextBox>(view, "EditView");
            // By default the entry's bytes are decoded with Encoding.Default, not as UTF-8.
            Assert.Equal(Encoding.Default.GetString(Encoding.UTF8.GetBytes(text)), edit.Text);
            // Choosing index 1 re-decodes the entry, and the text must then equal the original.
            TestArchive.Find<ToolStripComboBox>(view, "ComboEnc").SelectedIndex = 1;
            Assert.Equal(text, edit.Text);
        }
    }

    [Fact]
    public void SettingsAreSavedAndReadBack()
    {
        Settings settings = new Settings();
        settings.SET.Rows[0]["Open"] = dir;
        settings.SET.Rows[0]["R"] = 0.5f;
        settings.SaveSettings();
        Settings read = new Settings();
        Assert.Equal(dir, read.SET.Rows[0]["Open"]);
        // The float comes back as a float, not as text.
        Assert.Equal(0.5f, read.SET.Rows[0]["R"]);

        var main = new Main(new string[0]);
        main.Show();
        // Closing the form saves its size and state, which a fresh Settings then reads.
        main.Bounds = new System.Drawing.Rectangle(40, 50, 600, 400);
        main.Close();
        read = new Settings();
        Assert.Equal(600, read.SET.Rows[0]["Width"]);
        Assert.Equal(400, read.SET.Rows[0]["Height"]);
        Assert.Equal((int)FormWindowState.Normal, read.SET.Rows[0]["State"]);
    }

    [Fact]
    public void TextureColourAndSizeAreKeptByTheViewer()
    {
        Settings settings = new Settings();
        settings.SET.Rows[0]["R"] = 0.25f;
        settings.SET.Rows[0]["G"] = 0.5f;
        settings.SET.Rows[0]["B"] = 1f;
        settings.SaveSettings();

        var main = new Main(new string[0]);
        main.Show();
        // The viewer's colour, pushed on load, replaces what the row holds on close.
        Sys.FSettings.SET.Rows[0]["R"] = 0f;
        main.Close();
        Settings read = new Settings();
        Assert.Equal(new object[] { 0.25f, 0.5f, 1f }, new[] { read.SET.Rows[0]["R"], read.SET.Rows[0]["G"], read.SET.Rows[0]["B"] });
        // The viewer's position and size come back as 0, 0, 512 and 512, though this test never
        // sets them.
        Assert.Equal(new object[] { 0, 0, 512, 512 }, new[] { read.SET.Rows[0]["L"], read.SET.Rows[0]["T"], read.SET.Rows[0]["W"], read.SET.Rows[0]["H"] });
    }
}
