/*
 * Shows one archive entry in a native texture viewer. The constructor copies the entry's bytes out
 * of the archive file by offset and size, then starts a thread that passes them and the entry name
 * to texture.dll. The static imports also read and set the viewer's background colour and window
 * bounds, which Sys copies to and from the settings row.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace PboView
{
    public class ViewTexture
    {
        /// <summary>
        /// Takes the raw entry bytes, their length and the window caption; the int result is not
        /// used here.
        /// </summary>
        [DllImport("texture.dll", SetLastError = true)]
        public static extern int LoadTexture(
        [MarshalAs(UnmanagedType.LPArray)] Byte[] Data,
        int Sz,
        string Caption);

        [DllImport("texture.dll", SetLastError = true)]
        public static extern int ShotDown();

        [DllImport("texture.dll", SetLastError = true)]
        public static extern void SetBackground(
            float g_Red, float g_Green, float g_Blue);

        [DllImport("texture.dll", SetLastError = true)]
        public static extern void GetBackground(
            out float g_Red, out float g_Green, out float g_Blue);

        [DllImport("texture.dll", SetLastError = true)]
        public static extern void SetSize(int l, int t, int w, int h);

        [DllImport("texture.dll", SetLastError = true)]
        public static extern void GetSize(out int l, out int t, out int w, out int h);

        private Byte[] FBuf;

        private Thread FThread;

        private string FCaption;

        /// <summary>
        /// The archive file is opened and closed here, so the viewer thread works only on the
        /// copied bytes.
        /// </summary>
        public ViewTexture(int index)
        {
            if (ViewPbo.FPbo != null && ViewPbo.FPbo.Collection != null)
            {
                try
                {
                    PboEntry pe = ViewPbo.FPbo.Collection[index];

                    FCaption = pe.FileName;

                    using (FileStream fs = new FileStream(ViewPbo.FPbo.FileName,FileMode.Open,FileAccess.Read))
                    {
                        fs.Seek(pe.Offset, SeekOrigin.Begin);

                        // Reads Size bytes starting at Offset; an entry that ends past the end of
                        // the file is an error.
                        FBuf = new byte[pe.Size];
                        if (fs.Read(FBuf, 0, FBuf.Length) < FBuf.Length)
                            throw new EndOfStreamException();
                    }

                    // The constructor returns as soon as the thread starts, without waiting for
                    // the native call.
                    FThread = new Thread(RunViewer);
                    FThread.Start();
                }
                catch(Exception ex)
                {
                    // Read errors are shown, and no thread is started.
                    MessageBox.Show(ex.Message,"Error");
                }
            }
        }

        
        /// <summary>
        /// Runs the native viewer on its own thread; errors from the native call are shown.
        /// </summary>
        private void RunViewer()
        {
            try
            {
                // FBuf is set before the thread starts, so it is not null when reached from the
                // constructor.
                if (FBuf != null)
                {
                    LoadTexture(FBuf, FBuf.Length, FCaption);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
            finally
            {
                FThread.Abort();
            }
        }
    }
}
