using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

// The forms and settings share static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Writes archives byte by byte as the format is laid out, and finds controls by name.
/// </summary>
static class TestArchive
{
    public static readonly DateTime Stamp = new DateTime(2020, 9, 13, 12, 26, 40);

    public static string Write(string path, string prefix, params object[] namesAndData)
    {
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(new byte[] { 0, (byte)'s', (byte)'r', (byte)'e', (byte)'V' });
            w.Write(new byte[16]);
            if (prefix != "")
                w.Write(Encoding.ASCII.GetBytes("prefix\0" + prefix + "\0"));
            w.Write((byte)0);
            for (int i = 0; i < namesAndData.Length; i += 2)
            {
                w.Write(Encoding.ASCII.GetBytes(namesAndData[i] + "\0"));
                w.Write(new byte[12]);
                w.Write((int)(Stamp - new DateTime(1970, 1, 1)).TotalSeconds);
                w.Write(Bytes(namesAndData[i + 1]).Length);
            }
            w.Write(new byte[21]);
            for (int i = 1; i < namesAndData.Length; i += 2)
                w.Write(Bytes(namesAndData[i]));
        }
        return path;
    }

    private static byte[] Bytes(object data)
    {
        return data as byte[] ?? Encoding.UTF8.GetBytes((string)data);
    }

    public static T Find<T>(Control form, string name) where T : class
    {
        object found = form.Controls.Find(name, true).FirstOrDefault();
        foreach (ToolStrip strip in form.Controls.OfType<ToolStrip>())
            found = found ?? strip.Items[name];
        return (T)found;
    }

    public static string[] Names(Form main)
    {
        return Find<ListView>(main, "List").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
    }
}

/// <summary>
/// Gives each test a folder of its own and no settings file, and removes both afterwards.
/// </summary>
public abstract class InFolder : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "pboview-" + Guid.NewGuid().ToString("N"));
    private readonly string settingsFile = Path.Combine(Application.StartupPath, "PboView.xml");

    protected InFolder()
    {
        Directory.CreateDirectory(dir);
        File.Delete(settingsFile);
    }

    public void Dispose()
    {
        File.Delete(settingsFile);
        Directory.Delete(dir, true);
    }
}

static class Dialogs
{
    /// <summary>
    /// Runs an action that opens modal dialogs and presses each one's OK or Open button once it
    /// shows, after typing the file name, if one is given, into a file dialog.
    /// </summary>
    public static void Accept(Action open, string fileName = null)
    {
        using (var timer = new Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    foreach (Button b in f.Controls.OfType<Button>())
                        if (f.Modal && (b.Text == "OK" || b.Text == "Open"))
                        {
                            foreach (ComboBox box in f.Controls.OfType<ComboBox>().Where(c => c.Focused))
                                box.Text = fileName;
                            b.PerformClick();
                            return;
                        }
            };
            timer.Start();
            open();
        }
    }

    /// <summary>
    /// Calls one of a form's private event handlers, as a key press or a click would.
    /// </summary>
    public static void Call(object target, string method, params object[] args)
    {
        target.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(target, args);
    }
}
