/*
 * Runs the main window of a PBO archive viewer. Opening an archive stores it in ViewPbo.FPbo, has
 * Sys rebuild Sys.PboTable, and shows that table one folder at a time in the list view. Each list
 * row keeps its DataRow in Tag, except the '..' row, which keeps the int id of the folder on
 * screen; the toolbar, keyboard and mouse handlers read that Tag to navigate, to view, or to
 * collect OWNER indexes into the archive's Collection for extraction. Long extract and pack runs
 * set FProcessing and disable buttons while Application.DoEvents keeps the window repainting.
 * Dialog folders, window bounds, column widths and the texture back colour live in row 0 of
 * Sys.FSettings.SET, each read inside try/catch so a missing value is skipped.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Data;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

#endregion
					
namespace PboView
{							
	/// <summary>
	/// Description of MainForm.
	/// </summary>
	public partial class Main : Form
	{
		/// <summary>
		/// True while Extract or Pack runs. Because those loops call Application.DoEvents, keyboard
		/// shortcuts and DoExtract check this flag to avoid starting a second run inside the first.
		/// </summary>
		private bool FProcessing = false;
		private IntPtr hImgSmall;
		/// <summary>
		/// Upper-case extensions with their leading dot; they are matched against
		/// Path.GetExtension(name).ToUpper(), so ".sqf" and ".SQF" both match.
		/// </summary>
		private StringCollection ViewExtensions = new StringCollection();
		/// <summary>
		/// A subset of ViewExtensions. DoView checks this list first, so .PAA and .PAC open the
		/// texture viewer rather than the text viewer.
		/// </summary>
		private StringCollection ViewTextures = new StringCollection();
		/// <summary>
		/// A single SHFILEINFO buffer reused by every SHGetFileInfo call in LoadList; only its
		/// hIcon is read after each call.
		/// </summary>
		private SHFILEINFO shinfo = default(SHFILEINFO);
			
		public Main()
			{
				// Settings are created before the form exists so that Main_Load and every dialog
				// handler can read Sys.FSettings.SET.
				Sys.FSettings = new Settings();
				InitializeComponent();

				ViewExtensions.AddRange(new string[]
					{
						".SQS", ".SQF", ".SQM", ".EXT", ".TXT", ".CSV", ".CPP", ".HTML", 
						".FSM", ".PAA", ".PAC", ".HPP", ".BIN"
					});
				ViewTextures.AddRange(new string[]
					{
						".PAA", ".PAC"
					});
			}
			
		public Main(string[] arguments): this()
			{
				// Only the first argument is used, and only if it names an existing file.
				// Otherwise the buttons that need an open archive start disabled.
				if (arguments.Length > 0 && File.Exists(arguments[0]))
					{
						this.OpenLoad(arguments[0]);
					}
				else
					{
						BtnExtractAll.Enabled = false;
						BtnView.Enabled = false;
						BtnExtract.Enabled = false;
					}
			}
		
		/// <summary>
		/// Loads an archive and shows its root folder. A failed load leaves ViewPbo.FPbo null, but
		/// the table reload and list refresh still run, so the list is emptied or rebuilt from
		/// whatever Sys.ReloadPboTable produces.
		/// </summary>
		private void OpenLoad(string FileName)
			{
				// These buttons are disabled first so that a failed load leaves them off. Only
				// Extract All is turned back on below; Extract and View wait for a selection.
				BtnExtractAll.Enabled = false;
				BtnView.Enabled = false;
				BtnExtract.Enabled = false;
				try
					{
						ViewPbo.FPbo = new PBO(FileName);
						// The status text shows the path and the entry count, e.g. "C:\a.pbo
						// (42)".
						LabelFile.Text = FileName + " (" + ViewPbo.FPbo.Collection.Count.ToString() + ")";
					}
				catch(Exception ex)
					{
						ViewPbo.FPbo = null;
						LabelFile.Text = FileName;
						MessageBox.Show(ex.Message, "Error");
					}
				
				Sys.ReloadPboTable();
				// -1 is the root parent id, so no '..' row is added.
				LoadList(-1);
				if (List.Items.Count > 0)
					{
						List.Items[0].Selected = true;
						List.Items[0].Focused = true;
					}
				// Extract All stays off if a pack or extract is still running, since
				// EnableControls(true) turns it on again when that run ends.
				if (ViewPbo.FPbo != null && ViewPbo.FPbo.Collection != null && !FProcessing)
					{
						BtnExtractAll.Enabled = true;
					}
			}
			
		void BtnExitClick(object sender, System.EventArgs e)
			{
				Close();
			}
			
		void BtnOpenClick(object sender, System.EventArgs e)
			{
				DoOpen();
			}
			
		void BtnExtractAllClick(object sender, System.EventArgs e)
			{
				DoExtractAll();
			}
			
		void BtnViewClick(object sender, System.EventArgs e)
			{
				DoView();
			}
			
		void BtnPackClick(object sender, System.EventArgs e)
			{
				DoPack();
			}
			
		void BtnUnpackClick(object sender, System.EventArgs e)
			{
				DoUnpack();
			}

		void BtnSiteClick(object sender, EventArgs e)
			{
				// Any failure to start the web page is swallowed.
				try
					{
						System.Diagnostics.Process.Start("http://pboview.example");
					}
				catch
					{
					}
			}
			
		void BtnAboutClick(object sender, EventArgs e)
			{
				MessageBox.Show("Arma Pbo View v0.77\nCopyright © 2006-2007 Sample Author\nhttp://pboview.example\n\ntexture.dll, binary.dll\nCopyright © 2007 Sample Contributor", "About...");
			}

		void ListKeyDown(object sender, KeyEventArgs e)
			{
				// KeyData compares the full key combination, so only a plain Enter (no Shift or
				// Ctrl) counts.
				if (e.KeyData == Keys.Return)
					{
						DoEnter();
					}
				else if (e.KeyData == Keys.F3)
					{
						DoView();
					}
			}

		void ListMouseDown(object sender, MouseEventArgs e)
			{
				// Clicks > 1 makes this a left double-click.
				if (e.Clicks > 1 && e.Button == MouseButtons.Left)
					{
						this.DoEnter();
					}
			}

		/// <summary>
		/// Extract is allowed for any real row, whether file or folder. View is allowed only for a
		/// single file whose extension is in ViewExtensions. The '..' row (int Tag) disables
		/// Extract. With zero or several rows selected, View is disabled and Extract keeps its
		/// previous state.
		/// </summary>
		void List_SelectedIndexChanged(object sender, EventArgs e)
			{
				if (List.SelectedItems.Count == 1)
					{
						ListViewItem item = List.SelectedItems[0];
						if ((item.Tag is DataRow))
							{
								BtnExtract.Enabled = true;
								DataRow row = (DataRow)item.Tag;
								if (!((bool)row["FOLDER"]) && ViewExtensions.Contains(Path.GetExtension((string)row["NAME"]).ToUpper()))
									{
										BtnView.Enabled = true;
										return;
									}
							}
						else
							{
								BtnExtract.Enabled = false;
							}
					}
				BtnView.Enabled = false;
			}

		private void DoOpen()
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
					{
						openFileDialog.Filter = "PBO files (*.pbo)|*.pbo";
						openFileDialog.Multiselect = false;
						try
							{
								// A missing or null "Open" value throws on the cast or lookup and
								// is ignored; the dialog then uses its default folder.
								openFileDialog.InitialDirectory = (string)Sys.FSettings.SET.Rows[0]["Open"];
							}
						catch
							{
							}

						if (openFileDialog.ShowDialog() == DialogResult.OK)
							{
								try
									{
										Sys.FSettings.SET.Rows[0]["Open"] = Path.GetDirectoryName(openFileDialog.FileName);
									}
								catch
									{
									}
								if (!FProcessing)
									{
										// The progress bar is left alone while a run is updating
										// it.
										Progress.Value = 0;
									}
								OpenLoad(openFileDialog.FileName);
							}
					}
			}
		
		/// <summary>
		/// A folder row opens that folder, and a file row goes to DoView. The '..' row looks up the
		/// shown folder's own row by id, loads that folder's parent, and selects the folder just
		/// left.
		/// </summary>
		private void DoEnter()
			{
				if (List.SelectedItems.Count == 1)
					{
						ListViewItem item = List.SelectedItems[0];
						if ((item.Tag is DataRow))
							{
								DataRow row = (DataRow)item.Tag;
								if ((bool)row["FOLDER"])
									{
										LoadList((int)row["ID"]);
										if (List.Items.Count > 0)
											{
												List.Items[0].Selected = true;
												List.Items[0].Focused = true;
											}
									}
								else
									{
										DoView();
									}
							}
						else if ((item.Tag is int) && (List.Items.Count > 1))
							{
								int Id = (int)item.Tag;
								DataRow[] rows = Sys.PboTable.Select(string.Format("[ID] = {0}", Id));
								if (rows.Length == 1)
									{
										LoadList((int)rows[0]["PARENT"]);
										if (List.Items.Count > 0)
											{
												// Selects the folder that was just left. The index
												// comes from Sys.ListView_ItemIndexFind, and it is
												// used without a range check.
												int Index = Sys.ListView_ItemIndexFind(List, Id);
												List.Items[Index].Selected = true;
												List.Items[Index].Focused = true;
											}
									}
							}
					}
			}
			
		/// <summary>
		/// Rebuilds the list from the Sys.PboTable rows whose PARENT equals Parent. A non-negative
		/// Parent adds a '..' row first, whose Tag is the int id (not a DataRow), which is how
		/// DoEnter and List_SelectedIndexChanged tell it apart.
		/// </summary>
		private void LoadList(int Parent)
			{
				List.BeginUpdate();
				List.Items.Clear();
				ListViewItem parentItem;
				if (Parent >= 0)
					{
						parentItem = new ListViewItem("..", -1);
						parentItem.Tag = Parent;
						List.Items.Add(parentItem);
					}
				// The sort "FOLDER DESC, NAME" puts folders before files, then orders by name.
				DataRow[] rows = Sys.PboTable.Select(string.Format("[PARENT] = '{0}'", Parent), "FOLDER DESC, NAME");
				foreach (DataRow row in rows)
					{
						ListViewItem aItem;
						if (!(bool)row["FOLDER"])
							{
								try
									{
										// Icons are cached in ImageList under the lower-case
										// extension as key, so each extension asks the shell only
										// once per run.
										string ext = Path.GetExtension((string)row["NAME"]).ToLower();
										if (ext == "")
											{
												// Index 1 is the second designer image, used for
												// files without an extension and, in the catch
												// below, whenever the icon lookup fails.
												aItem = new ListViewItem((string)row["NAME"], 1);
											}
										else
											{
												if (!ImageList.Images.ContainsKey(ext))
													{
														hImgSmall = Win32.SHGetFileInfo(ext, 128, ref shinfo, (uint)Marshal.SizeOf(shinfo), 0x0111);
														// The icon is cloned before DestroyIcon frees the
														// shell handle, so the ImageList keeps its own copy.
														Icon ico = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
														Win32.DestroyIcon(shinfo.hIcon);
														ImageList.Images.Add(ext, ico);
													}
												aItem = new ListViewItem((string)row["NAME"], ext);
											}
									}
								catch
									{
										aItem = new ListViewItem((string)row["NAME"], 1);
									}

								aItem.SubItems.Add(row["SIZE"].ToString());
								aItem.SubItems.Add(row["DATE"].ToString());
							}
						else
							{
								// Index 0 is the first designer image, used for folders. Folders
								// get no size or date columns.
								aItem = new ListViewItem((string)row["NAME"], 0);
							}
						// The DataRow itself is stored so that later handlers can read FOLDER, ID,
						// PARENT, NAME and OWNER.
						aItem.Tag = row;
						List.Items.Add(aItem);
					}
				List.EndUpdate();
			}
			
		private void DoExtractAll()
			{
				if (ViewPbo.FPbo != null && ViewPbo.FPbo.Collection != null)
					{
						using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
							{
								folderBrowserDialog.ShowNewFolderButton = false;
								folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
								folderBrowserDialog.ShowNewFolderButton = true;
								folderBrowserDialog.Description = "Select folder";
								try
									{
										folderBrowserDialog.SelectedPath = (string)Sys.FSettings.SET.Rows[0]["ExtractA"];
									}
								catch
									{
									}
								if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
									{
										try
											{
												// The chosen folder is saved before extraction, so
												// it is remembered even if the extraction fails.
												Sys.FSettings.SET.Rows[0]["ExtractA"] = folderBrowserDialog.SelectedPath;
											}
										catch
											{
											}
										// Buttons are disabled and FProcessing is set before
										// Extract, and both are restored after the catch, so an
										// error still re-enables the UI.
										this.EnableControls(false);
										FProcessing = true;
										try
											{
												this.Extract(ViewPbo.FPbo, folderBrowserDialog.SelectedPath);
											}
										catch (Exception ex)
											{
												MessageBox.Show(ex.Message, "Error");
											}
										FProcessing = false;
										this.EnableControls(true);
									}
							}
					}
			}
			
		private void DoView()
			{
				if (List.SelectedItems.Count == 1)
					{
						ListViewItem item = List.SelectedItems[0];
						if ((item.Tag is DataRow))
							{
								DataRow row = (DataRow)item.Tag;
								// Both tests require a non-folder row. A texture extension wins
								// over the general list, because .PAA and .PAC appear in both.
								if (!((bool)row["FOLDER"]) && ViewTextures.Contains(Path.GetExtension((string)row["NAME"]).ToUpper()))
									{
										// OWNER is an index into ViewPbo.FPbo.Collection, as
										// ExtractSelected uses it.
										new ViewTexture((int)row["OWNER"]);
									}
								else if (!((bool)row["FOLDER"]) && ViewExtensions.Contains(Path.GetExtension((string)row["NAME"]).ToUpper()))
									{
										View vw = new View((int)row["OWNER"]);
										vw.Show();
									}
							}
					}
			}

		private void EnableControls(bool enable)
			{
				// Extract All can only be enabled while an archive with a Collection is loaded,
				// whatever value enable has.
				BtnExtractAll.Enabled = (ViewPbo.FPbo != null && ViewPbo.FPbo.Collection != null) ? enable : false;
				BtnPack.Enabled = enable;
				BtnUnpack.Enabled = enable;
			}
			
		private void DoPack()
			{
				using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
					{
						folderBrowserDialog.ShowNewFolderButton = false;
						folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
						folderBrowserDialog.Description = "Select folder";
						try
							{
								folderBrowserDialog.SelectedPath = (string)Sys.FSettings.SET.Rows[0]["Pack"];
							}
						catch
							{
							}
						if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
							{
								try
									{
										Sys.FSettings.SET.Rows[0]["Pack"] = folderBrowserDialog.SelectedPath;
									}
								catch
									{
									}
								this.EnableControls(false);
								FProcessing = true;
								try
									{
										// The archive is described by a PBO built from the chosen
										// folder with a ".pbo" suffix. Pack writes to its FileName
										// and reads entry data from its DirectoryName.
										PBO fPbo = new PBO(folderBrowserDialog.SelectedPath, ".pbo");
										this.Pack(fPbo);
									}
								catch (Exception ex)
									{
										MessageBox.Show(ex.Message, "Error");
									}
								FProcessing = false;
								this.EnableControls(true);
							}
					}
			}
			
		private void DoUnpack()
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
					{
						openFileDialog.Filter = "PBO files (*.pbo)|*.pbo";
						openFileDialog.Multiselect = false;
						try
							{
								openFileDialog.InitialDirectory = (string)Sys.FSettings.SET.Rows[0]["Unpack"];
							}
						catch
							{
							}
						if (openFileDialog.ShowDialog() == DialogResult.OK)
							{
								try
									{
										Sys.FSettings.SET.Rows[0]["Unpack"] = Path.GetDirectoryName(openFileDialog.FileName);
									}
								catch
									{
									}
								EnableControls(false);
								FProcessing = true;
								try
									{
										PBO fPbo = new PBO(openFileDialog.FileName);
										// An empty target makes Extract put the output folder
										// beside the archive file.
										Extract(fPbo, "");
									}
								catch (Exception ex)
									{
										MessageBox.Show(ex.Message, "Error");
									}
								FProcessing = false;
								EnableControls(true);
							}
					}
			}
			
		/// <summary>
		/// Unpacks every entry into a folder named after the archive without its extension, under
		/// DirTo, or under the archive's own directory when DirTo is empty. Entries are read back
		/// to back starting at DataBegin, in Collection order.
		/// </summary>
		public void Extract(PBO pbo, string DirTo)
			{
				if (pbo.Collection == null)
					{
						return;
					}
				// totalSize is the sum of entry sizes; it is used only for the progress
				// percentage.
				long totalSize = 0;
				foreach (PboEntry fPboEntry in pbo.Collection)
					{
						totalSize += fPboEntry.Size;
					}

				Progress.Value = 0;
				
				string destinationDirectory;
				string path = Path.Combine((DirTo.Length > 0) ? DirTo : pbo.DirectoryName, Path.GetFileNameWithoutExtension(pbo.FileName));
				if (Directory.Exists(path))
					{
						try
							{
								// An existing output folder is deleted with all its contents. If
								// the delete fails, extraction goes on and writes over whatever
								// remains.
								Directory.Delete(path, true);
							}
						catch
							{
							}
					}
				Directory.CreateDirectory(path);
				using (FileStream inputStream = new FileStream(pbo.FileName, FileMode.Open, FileAccess.Read))
					{
						// A non-empty prefix is written to a "$PREFIX$" file in the output folder,
						// in the default ANSI encoding.
						if (pbo.Prefix != "")
							{
								using (FileStream fPrefixStream = new FileStream(Path.Combine(path, "$PREFIX$"), FileMode.Create, FileAccess.Write))
									{
										byte[] outText = Encoding.Default.GetBytes(pbo.Prefix);
										fPrefixStream.Write(outText, 0, outText.Length);
									}
							}
						inputStream.Seek(pbo.DataBegin, SeekOrigin.Begin);
						long DoneSize = 0;
						foreach (PboEntry fPboEntry in pbo.Collection)
							{
								// ResolveInside returns null for a name that would land outside
								// the output folder. Such an entry is skipped, but its bytes are
								// still read below so the stream stays lined up with the next
								// entry.
								string entryPath = ResolveInside(path, fPboEntry.FileName);
								byte[] inBuffer = new byte[fPboEntry.Size];
								if (inputStream.Read(inBuffer, 0, inBuffer.Length) < inBuffer.Length)
									{
										throw new EndOfStreamException();
									}
								if (entryPath != null)
									{
										destinationDirectory = Path.GetDirectoryName(entryPath);
										Directory.CreateDirectory(destinationDirectory);
										using (FileStream fOutputStream = new FileStream(entryPath, FileMode.Create, FileAccess.Write))
											{
												fOutputStream.Write(inBuffer, 0, inBuffer.Length);
											}

										// Both file times are set to the entry's stored timestamp.
										File.SetLastWriteTime(entryPath, fPboEntry.DataTimeStamp);
										File.SetCreationTime(entryPath, fPboEntry.DataTimeStamp);
									}
								DoneSize += fPboEntry.Size;
								if (totalSize > 0)
									{
										// The product is computed in long before dividing. For
										// example, 30 of 120 bytes done gives 100*30/120 = 25.
										Progress.Value = (int)(100 * DoneSize / totalSize);
										Application.DoEvents();
									}
							}
					}
				Progress.Value = 100;
			}
			
		/// <summary>
		/// Writes a new archive at pbo.FileName, after first moving any existing file at that path
		/// to a ".bak" file. The layout is: PBO.header, 16 zero bytes, an optional "prefix"
		/// name/value pair, a zero byte, then one header per entry, 21 zero bytes, and finally each
		/// entry's file data in Collection order.
		/// </summary>
		public void Pack(PBO pbo)
			{
				if (pbo.Collection == null)
					{
						return;
					}
				long totalSize = 0;
				foreach (PboEntry fPboEntry in pbo.Collection)
					{
						totalSize += fPboEntry.Size;
					}
					
				Progress.Value = 0;
				
				bool backedUp = false;
				// A stale backup is deleted first, because File.Move fails when the target exists.
				// backedUp is true only when the move succeeded, so the catch below restores only
				// a backup made by this call.
				if (File.Exists(pbo.FileName))
					{
						if (File.Exists(pbo.FileName + ".bak"))
							{
								try
									{
										File.Delete(pbo.FileName + ".bak");
									}
								catch
									{
									}							
							}
						try
							{
								File.Move(pbo.FileName, pbo.FileName + ".bak");
								backedUp = true;
							}
						catch
							{
							}							
					}
				
				// When writing fails, the archive moved to the backup above takes the place of the
				// partial one again.
				try
					{
					using (FileStream OutputStream = new FileStream(pbo.FileName, FileMode.Create, FileAccess.Write))
						{
							OutputStream.Write(PBO.header, 0, PBO.header.Length);
							byte[] data = new byte[16];
							//обнуление внутренних даных
							data.Initialize();
							OutputStream.Write(data, 0, data.Length);
							if (pbo.Prefix != "")
								{
									// The key and value are each null-terminated. The key is
									// ASCII, while the value uses the default ANSI encoding, the
									// same encoding Extract uses for $PREFIX$.
									data = Encoding.ASCII.GetBytes("prefix\0");
									OutputStream.Write(data, 0, data.Length);
									data = Encoding.Default.GetBytes(pbo.Prefix + "\0");
									OutputStream.Write(data, 0, data.Length);
								}
							OutputStream.WriteByte(0);
						
							BinaryWriter outputBW = new BinaryWriter(OutputStream);
							foreach (PboEntry fPboEntry in pbo.Collection)
								{
									// Each entry header is a null-terminated name followed by
									// PackMethod, OriginalSize, ReservedForInternalUse, a
									// timestamp and the data size.
									data = Encoding.Default.GetBytes(fPboEntry.FileName + "\0");
									outputBW.Write(data, 0, data.Length);
									outputBW.Write(fPboEntry.PackMethod);
									outputBW.Write(fPboEntry.OriginalSize);
									outputBW.Write(fPboEntry.ReservedForInternalUse);
									// The timestamp is stored as whole seconds after 1970-01-01,
									// truncated to int. For example, 1970-01-02 00:00:30 is
									// written as 86430.
									var diff = fPboEntry.DataTimeStamp - new DateTime(1970, 1, 1, 0, 0, 0);
									outputBW.Write((int)diff.TotalSeconds);
									// Size is narrowed to int here, while the data loop below
									// writes exactly Size bytes per entry.
									outputBW.Write((int)fPboEntry.Size);
								}
							data = new byte[21];
							outputBW.Write(data, 0, data.Length);
						
							long DoneSize = 0;
							foreach (PboEntry fPboEntry in pbo.Collection)
								{
									// Entry data is read from the source folder joined with the
									// entry's relative name.
									using (FileStream fileBuf = new FileStream(Path.Combine(pbo.DirectoryName, fPboEntry.FileName), FileMode.Open, FileAccess.Read))
										{
											data = new byte[fPboEntry.Size];
											fileBuf.Read(data, 0, data.Length);
											OutputStream.Write(data, 0, data.Length);
										}
									DoneSize += fPboEntry.Size;
									if (totalSize > 0)
										{
											Progress.Value = (int)(100 * DoneSize / totalSize);
											Application.DoEvents();
										}
								}
						}
					}
				catch
					{
						// The partial output is deleted and the backup moved back, and then the
						// exception goes on to the caller.
						if (backedUp)
							{
								File.Delete(pbo.FileName);
								File.Move(pbo.FileName + ".bak", pbo.FileName);
							}
						throw;
					}
				Progress.Value = 100;
			}

		/// <summary>
		/// Restores the saved window layout. Bounds are applied only when the saved state is
		/// Normal, so a maximized window keeps its default restore bounds. Any missing or mistyped
		/// value aborts the rest of the try block, for example the column widths.
		/// </summary>
		private void Main_Load(object sender, EventArgs e)
			{
				try
					{
						if ((FormWindowState)Sys.FSettings.SET.Rows[0]["State"] == FormWindowState.Normal)
							{
								Left = (int)Sys.FSettings.SET.Rows[0]["Left"];
								Top = (int)Sys.FSettings.SET.Rows[0]["Top"];
								Width = (int)Sys.FSettings.SET.Rows[0]["Width"];
								Height = (int)Sys.FSettings.SET.Rows[0]["Height"];
							}
						if (WindowState != (FormWindowState)Sys.FSettings.SET.Rows[0]["State"])
							{
								WindowState = (FormWindowState)Sys.FSettings.SET.Rows[0]["State"];
							}
						ColumnName.Width = (int)Sys.FSettings.SET.Rows[0]["ColumnN"];
						ColumnSize.Width = (int)Sys.FSettings.SET.Rows[0]["ColumnS"];
						ColumnDate.Width = (int)Sys.FSettings.SET.Rows[0]["ColumnD"];
					}
				catch
					{
					}
				Sys.SetTextColor();
				Sys.SetSize();
			}

		private void Main_FormClosed(object sender, FormClosedEventArgs e)
			{
				try
					{
						// If the settings row is missing, the whole block is skipped; the colour
						// and size calls and the save below still run.
						Sys.FSettings.SET.Rows[0]["Left"] = Left;
						Sys.FSettings.SET.Rows[0]["Top"] = Top;
						Sys.FSettings.SET.Rows[0]["Width"] = Width;
						Sys.FSettings.SET.Rows[0]["Height"] = Height;
						Sys.FSettings.SET.Rows[0]["State"] = (int)WindowState;
						Sys.FSettings.SET.Rows[0]["ColumnN"] = ColumnName.Width;
						Sys.FSettings.SET.Rows[0]["ColumnS"] = ColumnSize.Width;
						Sys.FSettings.SET.Rows[0]["ColumnD"] = ColumnDate.Width;
					}
				catch
					{
					}
				Sys.GetTextColor();
				Sys.GetSize();
				Sys.FSettings.SaveSettings();
				try
					{
						// Any failure while shutting down the texture viewer is ignored, so
						// closing always finishes.
						ViewTexture.ShotDown();
					}
				catch
					{
					}
			}
		
		/// <summary>
		/// KeyPreview is set on the form, so these shortcuts fire even while the list has focus.
		/// Several conditions can match in one press only if their keys differ, so at most one
		/// action runs per key.
		/// </summary>
		void Main_KeyDown(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.O && e.Control)
					{
						DoOpen();
					}
				if (e.KeyCode == Keys.P && e.Control && !FProcessing)
					{
						DoPack();
					}
				if (e.KeyCode == Keys.U && e.Control && !FProcessing)
					{
						DoUnpack();
					}
				if (e.KeyCode == Keys.E && e.Control)
					{
						// DoExtract checks FProcessing itself.
						DoExtract();
					}
				if (e.KeyCode == Keys.A && e.Control && !FProcessing)
					{
						DoExtractAll();
					}
			}
		
		void BtnExtractClick(object sender, EventArgs e)
			{
				DoExtract();
			}
			
		/// <summary>
		/// Extracts the selected file, or every file under the selected folder, into a chosen
		/// folder. FPath is the chain of parent folder names above the selection, built by walking
		/// PARENT ids up to the root. For example, a row inside folders a and then b gives FPath
		/// "a\b\".
		/// </summary>
		private void DoExtract()
			{
				if (List.SelectedItems.Count == 1 && !FProcessing)
					{
						ListViewItem item = List.SelectedItems[0];
						if ((item.Tag is DataRow))
							{
								DataRow row = (DataRow)item.Tag;
								ArrayList FList = new ArrayList();
								string FPath = string.Empty;

								DataRow[] FParentRows;
								int FIdPath = (int)row["PARENT"];
								// The loop stops when no row has the id FIdPath, which is the case
								// for the root parent -1.
								while ((FParentRows = Sys.PboTable.Select(string.Format("[ID] = {0}", FIdPath))).Length > 0)
									{
										FIdPath = (int)FParentRows[0]["PARENT"];
										FPath = FParentRows[0]["NAME"].ToString() + '\\' + FPath;
									}

								if ((bool)row["FOLDER"])
									{
										GetListReccur(row, FList);
									}
								else
									{
										// OWNER values are indexes into ViewPbo.FPbo.Collection;
										// ExtractSelected reads them back as such.
										FList.Add((int)row["OWNER"]);
									}
								if (FList.Count > 0)
									{
										ShowSelectFolder(FList, FPath);
									}
								else
									{
										// Reached when a folder holds no files at any depth.
										MessageBox.Show("Nothing to extract!", "Error");
									}
							}
					}
			}

		private void ShowSelectFolder(ArrayList FList, string FPath)
			{
				using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
					{
						folderBrowserDialog.ShowNewFolderButton = false;
						folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
						folderBrowserDialog.ShowNewFolderButton = true;
						folderBrowserDialog.Description = "Select folder for files";
						try
							{
								folderBrowserDialog.SelectedPath = (string)Sys.FSettings.SET.Rows[0]["Extract"];
							}
						catch
							{
							}

						if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
							{
								try
									{
										Sys.FSettings.SET.Rows[0]["Extract"] = folderBrowserDialog.SelectedPath;
									}
								catch
									{
									}
								ExtractSelected(FList, FPath, folderBrowserDialog.SelectedPath);
							}
					}
			}
			
		/// <summary>
		/// Writes each listed entry under FSelectedPath, seeking to the entry's Offset instead of
		/// reading in sequence. Any failure shows one message and stops the remaining entries.
		/// </summary>
		private void ExtractSelected(ArrayList FList, string FPath, string FSelectedPath)
			{
				try
					{
						using (FileStream fInputStream = new FileStream(ViewPbo.FPbo.FileName, FileMode.Open, FileAccess.Read))
							{
								foreach (int Id in FList)
									{
										PboEntry row = ViewPbo.FPbo.Collection[Id];
										int PathLen = row.FileName.IndexOf(FPath);
										// If FPath occurs in the name, FPath.Length characters are
										// dropped from its start. For example, "a\b\c.txt" with
										// FPath "a\b\" becomes "c.txt". An empty FPath gives
										// IndexOf 0 and drops nothing.
										string FileName = ResolveInside(FSelectedPath, row.FileName.Substring((PathLen > -1 ? FPath.Length : 0)));
										if (FileName == null)
											{
												continue;
											}
										Directory.CreateDirectory(Path.GetDirectoryName(FileName));
										fInputStream.Seek(row.Offset, SeekOrigin.Begin);
										byte[] fBuf = new byte[row.Size];
										if (fInputStream.Read(fBuf, 0, fBuf.Length) < fBuf.Length)
											{
												throw new EndOfStreamException();
											}
										using (FileStream fOutputStream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
											{
												fOutputStream.Write(fBuf, 0, fBuf.Length);
											}
										File.SetLastWriteTime(FileName, row.DataTimeStamp);
										File.SetCreationTime(FileName, row.DataTimeStamp);
									}
							}
					}
				catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "Error");
					}
			}
			
		/// <summary>
		/// Returns the absolute path of relative under baseDir, or null if it resolves outside it.
		/// The trailing separator stops "C:\outer\x" from passing for root "C:\out\"; "..\x" under
		/// "C:\out" resolves to "C:\x" and returns null. The comparison ignores case.
		/// </summary>
		private static string ResolveInside(string baseDir, string relative)
			{
				string root = Path.GetFullPath(baseDir);
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
					{
						root += Path.DirectorySeparatorChar;
					}
				string full = Path.GetFullPath(Path.Combine(root, relative));
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full : null;
			}

		/// <summary>
		/// Walks the folder tree depth first and appends the OWNER of every file row under Row,
		/// folders at any depth included.
		/// </summary>
		private static void GetListReccur(DataRow Row, ArrayList FList)
			{
				DataRow[] rows = Sys.PboTable.Select(string.Format("[PARENT] = {0}", Row["ID"]));
				foreach (DataRow row in rows)
					{
						if ((bool)row["FOLDER"])
							{
								GetListReccur(row, FList);
							}
						else
							{
								FList.Add((int)row["OWNER"]);
							}
					}
			}

		private void BtnTextureClick(object sender, EventArgs e)
			{
				using (ColorDialog ViewTextureColor = new ColorDialog())
					{
						ViewTextureColor.AllowFullOpen = true;
						ViewTextureColor.FullOpen = true;
						bool first = false;
						try
							{
								// Colours are stored as floats from 0 to 1 and scaled by 255, then
								// truncated: 0.5 gives 127.
								ViewTextureColor.Color = Color.FromArgb((int)(255f * (float)Sys.FSettings.SET.Rows[0]["R"]), (int)(255f * (float)Sys.FSettings.SET.Rows[0]["G"]), (int)(255f * (float)Sys.FSettings.SET.Rows[0]["B"]));
							}
						catch
							{
								// When reading fails, Sys.GetTextColor is called to fill R, G and
								// B from elsewhere, and the read is tried once more.
								first = true;
							}
						if (first)
							{
								try
									{
										Sys.GetTextColor();
										ViewTextureColor.Color = Color.FromArgb((int)(255f * (float)Sys.FSettings.SET.Rows[0]["R"]), (int)(255f * (float)Sys.FSettings.SET.Rows[0]["G"]), (int)(255f * (float)Sys.FSettings.SET.Rows[0]["B"]));
									}
								catch
									{
									}
							}
						if (ViewTextureColor.ShowDialog() == DialogResult.OK)
							{
								// The colour is saved back as a fraction, e.g. 128 becomes about
								// 0.502. Sys.SetTextColor then applies the new values.
								Sys.FSettings.SET.Rows[0]["R"] = ViewTextureColor.Color.R / 255.0f;
								Sys.FSettings.SET.Rows[0]["G"] = ViewTextureColor.Color.G / 255.0f;
								Sys.FSettings.SET.Rows[0]["B"] = ViewTextureColor.Color.B / 255.0f;
								Sys.SetTextColor();
							}
					}
			}
			
		}
	}
