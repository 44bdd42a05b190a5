/*
 * Shows one archive entry as read-only text in a form. The constructor reads the entry's bytes
 * from the archive file. An entry ending in .BIN is passed to the native decoder and, when the
 * decoder yields output, that output is shown instead of the bytes. On Load the form restores its
 * bounds, state and font from the settings row and fills the text box; on close it writes its
 * bounds and state back. For plain entries, the encoding box re-decodes the same bytes as the
 * system default or UTF-8.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace PboView
{
    public class View : Form
    {
        /// <summary>
        /// Returns a pointer to ANSI text and reports its size in OutSize; the caller treats an
        /// OutSize of 0 as no output.
        /// </summary>
        [DllImport("binary.dll", SetLastError = true)]
        public static extern IntPtr DecodeBin([MarshalAs(UnmanagedType.LPArray)] Byte[] Data,
                                              int binSz, out int OutSize);
        [DllImport("binary.dll", SetLastError = true)]
        public static extern void SafeReleaseMemory();

        /// <summary>
        /// Holds the raw entry bytes; null when reading failed.
        /// </summary>
        private Byte[] FBuf;

        /// <summary>
        /// Holds the decoded .BIN text, which is shown only in BIN mode.
        /// </summary>
        private string FBin;

        private Encoding FEncoding = Encoding.Default;

        /// <summary>
        /// Chooses what Load shows: STRING decodes FBuf with FEncoding, and BIN shows FBin.
        /// </summary>
        private Mode FMode;

        private enum Mode
        {
            STRING,
            BIN
        }

        public View()
        {
            InitializeComponent();
            Text = "";
            // Setting index 0 raises SelectedIndexChanged while FBuf is still null, so the box is
            // emptied here and filled later in FormView_Load.
            ComboEnc.SelectedIndex = 0;
            FMode = Mode.STRING;
        }

        /// <summary>
        /// index selects an entry of FPbo.Collection. On any read error, the message is shown and
        /// the form opens empty.
        /// </summary>
        public View(int index):this()
        {
            FBin = null;

            if (ViewPbo.FPbo != null && ViewPbo.FPbo.Collection != null)
            {
                try
                {
                    PboEntry pe = ViewPbo.FPbo.Collection[index];
                    Text = pe.FileName;

                    using (FileStream fs = new FileStream(ViewPbo.FPbo.FileName, FileMode.Open, FileAccess.Read))
                    {
                        fs.Seek(pe.Offset, SeekOrigin.Begin);

                        FBuf = new byte[pe.Size];
                        // A short read means the entry runs past the end of the file, and it is
                        // treated as an error.
                        if (fs.Read(FBuf, 0, FBuf.Length) < FBuf.Length)
                            throw new EndOfStreamException();
                    }

                    if (FBuf != null)
                    {
                        string ext = Path.GetExtension(pe.FileName).ToUpper();
                        // ToUpper makes the match case-insensitive, so .bin and .Bin are decoded
                        // too.
                        if (ext == ".BIN")
                        {
                            try
                            {
                                int outSize;
                                // The text stays the library's until SafeReleaseMemory, so it is copied
                                // here and not freed by the marshaller.
                                FBin = Marshal.PtrToStringAnsi(DecodeBin(FBuf, FBuf.Length, out outSize));
                                if (outSize == 0)
                                {
                                    FBin = null;
                                    FMode = Mode.STRING;
                                }
                                else
                                {
                                    FMode = Mode.BIN;
                                }

                                // The box is disabled whenever the decoder returns without
                                // throwing, even when it produced nothing and plain text is shown.
                                ComboEnc.Enabled = false;
                            }
                            catch
                            {
                                FBin = null;
                                FMode = Mode.STRING;
                            }
                            try
                            {
                                // Runs after every decode attempt, whether it succeeded or not;
                                // FBin already holds its own copy of the text.
                                SafeReleaseMemory();
                            }
                            catch { }
                        }
                    }
                }
                catch (Exception ex)
                {
                    FBuf = null;
                    FMode = Mode.STRING;
                    MessageBox.Show(ex.Message,"Error");
                }
            }
        }

        private void FormView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
                Close();
        }

        private void ComboEnc_SelectedIndexChanged(object sender, EventArgs e)
        {
            // BIN text does not depend on the chosen encoding, so it is left unchanged.
            if (FMode != Mode.STRING)
                return;

            if (ComboEnc.SelectedIndex == 1)
            {
                FEncoding = Encoding.UTF8;
            }
            else
            {
                FEncoding = Encoding.Default;
            }

            // Re-decodes the whole buffer each time the choice changes.
            EditView.Text = FBuf != null ? FEncoding.GetString(FBuf) : "";
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnFont_Click(object sender, EventArgs e)
        {
            using (FontDialog fd = new FontDialog())
            {
                fd.Font = EditView.Font;
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    EditView.Font = fd.Font;

                    try
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(typeof(System.Drawing.Font));
                        // Stored in the converter's string form, which FormView_Load parses back.
                        Sys.FSettings.SET.Rows[0]["VFont"] = converter.ConvertToString(fd.Font);
                    }
                    catch { }
                }
            }
        }

        private void FormView_Load(object sender, EventArgs e)
        {
            try
            {
                // Bounds are restored only for a normal window; a maximized or minimized state is
                // applied without them. Any missing value ends the try, so the font restore is
                // skipped as well.
                if ((FormWindowState)Sys.FSettings.SET.Rows[0]["VState"] == FormWindowState.Normal)
                {
                    Left = (int)Sys.FSettings.SET.Rows[0]["VLeft"];
                    Top = (int)Sys.FSettings.SET.Rows[0]["VTop"];
                    Width = (int)Sys.FSettings.SET.Rows[0]["VWidth"];
                    Height = (int)Sys.FSettings.SET.Rows[0]["VHeight"];
                }
                if (WindowState != (FormWindowState)Sys.FSettings.SET.Rows[0]["VState"])
                {
                    WindowState = (FormWindowState)Sys.FSettings.SET.Rows[0]["VState"];
                }

                TypeConverter converter = TypeDescriptor.GetConverter(typeof(System.Drawing.Font));
                EditView.Font = (System.Drawing.Font)converter.ConvertFromString((string)Sys.FSettings.SET.Rows[0]["VFont"]);
            }
            catch { }

            if (FMode == Mode.STRING)
            {
                EditView.Text = FBuf != null ? FEncoding.GetString(FBuf) : "";
            }
            else
                if (FMode == Mode.BIN)
                {
                    EditView.Text = FBin != null ? FBin : "";
                }

            EditView.SelectionStart = 0;
            EditView.SelectionLength = 0;
        }

        private void FormView_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                Sys.FSettings.SET.Rows[0]["VLeft"] = Left;
                Sys.FSettings.SET.Rows[0]["VTop"] = Top;
                Sys.FSettings.SET.Rows[0]["VWidth"] = Width;
                Sys.FSettings.SET.Rows[0]["VHeight"] = Height;
                // The state is stored as its int value, matching the cast in FormView_Load.
                Sys.FSettings.SET.Rows[0]["VState"] = (int)WindowState;
            }
            catch { }
        }


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
            this.EditView = new System.Windows.Forms.TextBox();
            this.ToolBar = new System.Windows.Forms.ToolStrip();
            this.BtnClose = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.ComboEnc = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.BtnFont = new System.Windows.Forms.ToolStripButton();
            this.ToolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // EditView
            // 
            this.EditView.BackColor = System.Drawing.SystemColors.Window;
            this.EditView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.EditView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EditView.HideSelection = false;
            this.EditView.Location = new System.Drawing.Point(0, 25);
            this.EditView.Multiline = true;
            this.EditView.Name = "EditView";
            this.EditView.ReadOnly = true;
            this.EditView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.EditView.Size = new System.Drawing.Size(504, 345);
            this.EditView.TabIndex = 0;
            this.EditView.WordWrap = false;
            // 
            // ToolBar
            // 
            this.ToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BtnClose,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.ComboEnc,
            this.toolStripSeparator2,
            this.BtnFont});
            this.ToolBar.Location = new System.Drawing.Point(0, 0);
            this.ToolBar.Name = "ToolBar";
            this.ToolBar.Size = new System.Drawing.Size(504, 25);
            this.ToolBar.TabIndex = 1;
            this.ToolBar.Text = "ToolBar";
            // 
            // BtnClose
            // 
            this.BtnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BtnClose.Image = ((System.Drawing.Image)(resources.GetObject("BtnClose.Image")));
            this.BtnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(23, 22);
            this.BtnClose.Text = "Close";
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(54, 22);
            this.toolStripLabel1.Text = "Encoding:";
            // 
            // ComboEnc
            // 
            this.ComboEnc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboEnc.Items.AddRange(new object[] {
            "Default",
            "Utf-8"});
            this.ComboEnc.Name = "ComboEnc";
            this.ComboEnc.Size = new System.Drawing.Size(75, 25);
            this.ComboEnc.SelectedIndexChanged += new System.EventHandler(this.ComboEnc_SelectedIndexChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // BtnFont
            // 
            this.BtnFont.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BtnFont.Image = ((System.Drawing.Image)(resources.GetObject("BtnFont.Image")));
            this.BtnFont.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BtnFont.Name = "BtnFont";
            this.BtnFont.Size = new System.Drawing.Size(23, 22);
            this.BtnFont.Text = "Font";
            this.BtnFont.Click += new System.EventHandler(this.BtnFont_Click);
            // 
            // View
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 370);
            this.Controls.Add(this.EditView);
            this.Controls.Add(this.ToolBar);
            this.KeyPreview = true;
            this.Name = "FormView";
            this.Text = "FormView";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormView_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormView_KeyDown);
            this.Load += new System.EventHandler(this.FormView_Load);
            this.ToolBar.ResumeLayout(false);
            this.ToolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TextBox EditView;
        private ToolStrip ToolBar;
        private ToolStripButton BtnClose;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox ComboEnc;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton BtnFont;
    }
}
