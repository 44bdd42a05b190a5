/*
 * Checks the two viewers that go beyond plain text: View decoding binarized config entries and
 * ViewTexture handing an entry to an outside viewer. Config writes a binarized config in memory
 * whose class bodies are found through positions patched in once each body starts. The texture
 * test sends standard output to a file through dup and dup2, waits for the viewer to write and
 * then restores it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using PboView;
using Xunit;

public class NativeTests : InFolder
{
    /// <summary>
    /// A binarized config: classes Base and CfgThing : Base, the latter holding a nested class, a
    /// string, a float, an int and an array with a nested array.
    /// </summary>
    private static byte[] Config()
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        // Writes a string as ASCII followed by a zero byte.
        Action<string> z = s => w.Write(Encoding.ASCII.GetBytes(s + "\0"));
        // Stores the current position as an int at an earlier placeholder and returns to the end;
        // baseAt, for example, receives the offset where Base's body begins.
        Action<long> here = at => { long now = stream.Position; stream.Position = at; w.Write((int)now); stream.Position = now; };
        w.Write(Encoding.ASCII.GetBytes("\0raP"));
        w.Write(0);
        w.Write(8);
        // The int at offset 12 is patched by here(12) at the end.
        w.Write(0);
        z("");
        // The root class has an empty parent name and two entries.
        w.Write((byte)2);
        // Each class entry is a zero byte, its name and a four-byte placeholder for its body's
        // position.
        w.Write((byte)0); z("Base"); long baseAt = stream.Position; w.Write(0);
        w.Write((byte)0); z("CfgThing"); long thingAt = stream.Position; w.Write(0);
        here(baseAt); z(""); w.Write((byte)0);
        // CfgThing's body names Base as its parent and holds five entries, matching Inner, name,
        // scale, count and list.
        here(thingAt); z("Base"); w.Write((byte)5);
        w.Write((byte)0); z("Inner"); long innerAt = stream.Position; w.Write(0);
        // Each value entry is a byte 1, a type byte, a name and the value; the types 0, 1 and 2
        // carry the string, float and int that print as "Hello", 1.5 and -42.
        w.Write((byte)1); w.Write((byte)0); z("name"); z("Hello");
        w.Write((byte)1); w.Write((byte)1); z("scale"); w.Write(1.5f);
        w.Write((byte)1); w.Write((byte)2); z("count"); w.Write(-42);
        // A two-element array: the int 1, then a nested array holding "a" and 2.5.
        w.Write((byte)2); z("list"); w.Write((byte)2);
        w.Write((byte)2); w.Write(1);
        w.Write((byte)3); w.Write((byte)2); w.Write((byte)0); z("a"); w.Write((byte)1); w.Write(2.5f);
        // Inner's body comes last, after all of CfgThing's entries, with no parent and no entries.
        here(innerAt); z(""); w.Write((byte)0);
        here(12); w.Write(0);
        return stream.ToArray();
    }

    [Fact]
    public void ViewDecodesBinarizedConfigAndShowsPlainBinAsText()
    {
        // cut.bin holds only the first 60 bytes of the same config.
        ViewPbo.FPbo = new PBO(TestArchive.Write(Path.Combine(dir, "a.pbo"), "", "config.bin", Config(), "plain.bin", "class A {};",
            "cut.bin", Config().Take(60).ToArray()));
        using (var view = new PboView.View(0))
        {
            view.Show();
            // Empty classes print as an open and close brace, members are indented four spaces per
            // level, and line endings are normalised before comparing.
            Assert.Equal(string.Join("\n", "class Base", "{", "};", "class CfgThing : Base", "{", "    class Inner", "    {", "    };",
                "    name = \"Hello\";", "    scale = 1.5;", "    count = -42;", "    list[] = {1, {\"a\", 2.5}};", "};", ""),
                TestArchive.Find<TextBox>(view, "EditView").Text.Replace("\r\n", "\n"));
        }
        using (var view = new PboView.View(1))
        {
            view.Show();
            Assert.Equal("class A {};", TestArchive.Find<TextBox>(view, "EditView").Text);
        }
        using (var view = new PboView.View(2))
        {
            view.Show();
            // A config cut short is not decoded; its raw text ends at its first zero byte.
            Assert.Equal("", TestArchive.Find<TextBox>(view, "EditView").Text);
        }
    }

    [DllImport("libc")]
    private static extern int dup(int fd);

    [DllImport("libc")]
    private static extern int dup2(int from, int to);

    [Fact]
    public void ViewTextureHandsTheEntryToTheViewer()
    {
        ViewPbo.FPbo = new PBO(TestArchive.Write(Path.Combine(dir, "a.pbo"), "", "a.txt", "x", "data\\tex.paa", "texture"));
        string output = Path.Combine(dir, "stdout.txt");
        // Keeps a copy of standard output so it can be put back afterwards.
        int saved = dup(1);
        using (var file = new FileStream(output, FileMode.Create))
        {
            // The viewer writes to the process's standard output, which is sent to a file meanwhile.
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
            // Index 1 is data\tex.paa.
            new ViewTexture(1);
            // Polls up to 50 times at 100 ms, about five seconds, until the viewer has written
            // something.
            for (int i = 0; i < 50 && file.Length == 0; i++)
                Thread.Sleep(100);
            // Output is restored before the file closes.
            dup2(saved, 1);
        }
        // The size 7 is the length of "texture".
        Assert.Equal("texture stand-in: data\\tex.paa, 7 bytes\n", File.ReadAllText(output));
    }
}
