/*
 * Exercises folder navigation, extraction, unpacking and packing in the main window against
 * archives written into each test's own temporary folder. Nested builds one archive with a root
 * file, a folder and a subfolder, plus any extra name and data pairs. Most tests open it in a Main
 * form and drive private handlers through Dialogs.Call, while Dialogs.Accept presses OK on the
 * dialogs those handlers open. FailsAndRecovers is the shared error path: it triggers a failing
 * button and then requires Pack and Unpack to be enabled again.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PboView;
using Xunit;

public class FolderTests : InFolder
{
    /// <summary>
    /// The POSIX call, used below to plant a link to a file that does not exist, so reading it
    /// fails during a pack.
    /// </summary>
    [DllImport("libc")]
    private static extern int symlink(string target, string path);

    /// <summary>
    /// Presses a toolbar button whose action fails, accepting its dialogs and the error message, and
    /// checks that the buttons are enabled again afterwards.
    /// </summary>
    private static void FailsAndRecovers(Main main, string button, string fileName = null)
    {
        main.Show();
        // The handler is the button name plus "Click", so "BtnPack" calls BtnPackClick with a null
        // sender; fileName is typed into the focused box of a file dialog, as Unpack does with the
        // damaged archive.
        Dialogs.Accept(() => Dialogs.Call(main, button + "Click", null, EventArgs.Empty), fileName);
        Assert.True(TestArchive.Find<ToolStripItem>(main, "BtnPack").Enabled);
        Assert.True(TestArchive.Find<ToolStripItem>(main, "BtnUnpack").Enabled);
    }

    private string Nested(params string[] more)
    {
        // The extra pairs are appended after the three fixed entries, so they come later in both
        // the header and the data.
        return TestArchive.Write(Path.Combine(dir, "a.pbo"), "x\\p", new object[] { "init.sqf", "top", "scripts\\a.sqf", "aa",
            "scripts\\sub\\b.txt", "bbb" }.Concat(more).ToArray());
    }

    [Fact]
    public void ExtractSelectedFolderKeepsPathBelowItsParent()
    {
        string target = Path.Combine(dir, "sel");
        using (var main = new Main(new[] { Nested() }))
        {
            main.Show();
            // The extract folder is read from the shared settings row; the assertions after the
            // form closes look for the files there.
            Sys.FSettings.SET.Rows[0]["Extract"] = target;
            ListView list = TestArchive.Find<ListView>(main, "List");
            // Enter opens the selected folder "scripts", which lists "..", "sub" and "a.sqf".
            Dialogs.Call(main, "ListKeyDown", list, new KeyEventArgs(Keys.Return));
            // Item 0 is "..", so only the subfolder is left selected.
            list.Items[0].Selected = false;
            list.Items[1].Selected = true;
            Assert.Equal("sub", list.SelectedItems[0].Text);
            Dialogs.Accept(() => Dialogs.Call(main, "BtnExtractClick", null, EventArgs.Empty));
        }
        Assert.Equal("bbb", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        // Only "sub" appears in the target, with no "scripts" parent and no a.sqf from beside it.
        Assert.Equal(new[] { "sub" }, Directory.GetFileSystemEntries(target).Select(Path.GetFileName));
    }

    [Fact]
    public void EnterOpensFolderAndDotDotGoesBack()
    {
        using (var main = new Main(new[] { Nested() }))
        {
            main.Show();
            ListView list = TestArchive.Find<ListView>(main, "List");
            // Folders are listed before files.
            Assert.Equal(new[] { "scripts", "init.sqf" }, TestArchive.Names(main));
            Dialogs.Call(main, "ListKeyDown", list, new KeyEventArgs(Keys.Return));
            Assert.Equal(new[] { "..", "sub", "a.sqf" }, TestArchive.Names(main));
            // After the folder opens, ".." is the selected item, so a second Enter goes back up,
            // and the folder just left is selected again.
            Dialogs.Call(main, "ListKeyDown", list, new KeyEventArgs(Keys.Return));
            Assert.Equal(new[] { "scripts", "init.sqf" }, TestArchive.Names(main));
            Assert.Equal("scripts", list.SelectedItems[0].Text);
        }
    }

    [Fact]
    public void ExtractAllWritesEveryEntryInsideTheFolder()
    {
        string target = Path.Combine(dir, "all");
        Directory.CreateDirectory(Path.Combine(target, "a", "old"));
        using (var main = new Main(new string[0]))
        {
            main.Extract(new PBO(Nested("..\\x.txt", "out", "last.txt", "end")), target);
            // The progress bar reaches 100 after the last entry.
            Assert.Equal(100, TestArchive.Find<ToolStripProgressBar>(main, "Progress").Value);
        }
        string root = Path.Combine(target, "a");
        // The archive prefix is written as a $PREFIX$ file beside the entries.
        Assert.Equal("x\\p", File.ReadAllText(Path.Combine(root, "$PREFIX$")));
        Assert.Equal("top", File.ReadAllText(Path.Combine(root, "init.sqf")));
        Assert.Equal("bbb", File.ReadAllText(Path.Combine(root, "scripts", "sub", "b.txt")));
        Assert.Equal("end", File.ReadAllText(Path.Combine(root, "last.txt")));
        // Extracted files take the entry's time stamp as their write time.
        Assert.Equal(TestArchive.Stamp, File.GetLastWriteTime(Path.Combine(root, "scripts", "a.sqf")));
        Assert.False(Directory.Exists(Path.Combine(root, "old")));
        Assert.False(File.Exists(Path.Combine(target, "x.txt")));

        // An archive gone since it was opened cannot be read.
        using (var main = new Main(new[] { Nested() }))
        {
            // The archive was read when the form opened, so deleting it now makes extract-all fail
            // on the data.
            File.Delete(Path.Combine(dir, "a.pbo"));
            Sys.FSettings.SET.Rows[0]["ExtractA"] = target;
            FailsAndRecovers(main, "BtnExtractAll");
        }
    }

    [Fact]
    public void UnpackExtractsBesideTheArchive()
    {
        using (var main = new Main(new string[0]))
            main.Extract(new PBO(Nested()), "");
        Assert.Equal("aa", File.ReadAllText(Path.Combine(dir, "a", "scripts", "a.sqf")));

        string damaged = Path.Combine(dir, "damaged.pbo");
        // The text is long enough to pass for a header's size but has no archive signature.
        File.WriteAllText(damaged, "not an archive, only some text of fifty bytes or more");
        using (var main = new Main(new string[0]))
            FailsAndRecovers(main, "BtnUnpack", damaged);
    }

    [Fact]
    public void PackWritesAnArchiveThatReadsBack()
    {
        string folder = Path.Combine(dir, "mod");
        Directory.CreateDirectory(Path.Combine(folder, "scripts"));
        File.WriteAllText(Path.Combine(folder, "$PREFIX$"), "x\\mod");
        File.WriteAllText(Path.Combine(folder, "init.sqf"), "top");
        File.WriteAllText(Path.Combine(folder, "scripts", "a.sqf"), "aa");
        File.WriteAllText(folder + ".pbo", "old");
        using (var main = new Main(new string[0]))
            main.Pack(new PBO(folder, ".pbo"));

        PBO pbo = new PBO(folder + ".pbo");
        Assert.Equal("x\\mod", pbo.Prefix);
        // $PREFIX$ becomes the archive prefix, not an entry.
        Assert.Equal(new[] { "init.sqf", "scripts\\a.sqf" }, pbo.Collection.Select(e => e.FileName).OrderBy(n => n));
        byte[] data = File.ReadAllBytes(folder + ".pbo");
        PboEntry entry = pbo.Collection.Single(e => e.FileName == "scripts\\a.sqf");
        // Offset and Size locate an entry's data within the written file's bytes.
        Assert.Equal("aa", System.Text.Encoding.ASCII.GetString(data, (int)entry.Offset, (int)entry.Size));
        Assert.Equal("old", File.ReadAllText(folder + ".pbo.bak"));

        // A file that cannot be read stops the pack, and the archive it replaced is back.
        symlink(Path.Combine(dir, "missing"), Path.Combine(folder, "scripts", "b.sqf"));
        using (var main = new Main(new string[0]))
        {
            // The pack handler takes its folder from this setting.
            Sys.FSettings.SET.Rows[0]["Pack"] = folder;
            FailsAndRecovers(main, "BtnPack");
        }
        // The bytes match the earlier successful pack, so the failed pack put that archive back.
        Assert.Equal(data, File.ReadAllBytes(folder + ".pbo"));
    }
}
