namespace PboView
{
	partial class Main
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
				
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PboView.Main));
			this.ToolBar = new System.Windows.Forms.ToolStrip();
			this.BtnExit = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.BtnOpen = new System.Windows.Forms.ToolStripButton();
			this.BtnExtractAll = new System.Windows.Forms.ToolStripButton();
			this.BtnExtract = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.BtnView = new System.Windows.Forms.ToolStripButton();
			this.BtnTexture = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.BtnPack = new System.Windows.Forms.ToolStripButton();
			this.BtnUnpack = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.Progress = new System.Windows.Forms.ToolStripProgressBar();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.BtnSite = new System.Windows.Forms.ToolStripButton();
			this.BtnAbout = new System.Windows.Forms.ToolStripButton();
			this.List = new System.Windows.Forms.ListView();
			this.ColumnName = new System.Windows.Forms.ColumnHeader();
			this.ColumnSize = new System.Windows.Forms.ColumnHeader();
			this.ColumnDate = new System.Windows.Forms.ColumnHeader();
			this.ImageList = new System.Windows.Forms.ImageList(this.components);
			this.Status = new System.Windows.Forms.StatusStrip();
			this.LabelFile = new System.Windows.Forms.ToolStripStatusLabel();
			this.ToolBar.SuspendLayout();
			this.Status.SuspendLayout();
			this.SuspendLayout();
			// 
			// ToolBar
			// 
			this.ToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BtnExit,
            this.toolStripSeparator1,
            this.BtnOpen,
            this.BtnExtractAll,
            this.BtnExtract,
            this.toolStripSeparator5,
            this.BtnView,
            this.BtnTexture,
            this.toolStripSeparator2,
            this.BtnPack,
            this.BtnUnpack,
            this.toolStripSeparator3,
            this.Progress,
            this.toolStripSeparator4,
            this.BtnSite,
            this.BtnAbout});
			this.ToolBar.Location = new System.Drawing.Point(0, 0);
			this.ToolBar.Name = "ToolBar";
			this.ToolBar.Size = new System.Drawing.Size(392, 25);
			this.ToolBar.TabIndex = 0;
			this.ToolBar.Text = "toolStrip1";
			// 
			// BtnExit
			// 
			this.BtnExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnExit.Image = ((System.Drawing.Image)(resources.GetObject("BtnExit.Image")));
			this.BtnExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnExit.Name = "BtnExit";
			this.BtnExit.Size = new System.Drawing.Size(23, 22);
			this.BtnExit.Text = "Exit";
			this.BtnExit.ToolTipText = "Exit";
			this.BtnExit.Click += new System.EventHandler(this.BtnExitClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// BtnOpen
			// 
			this.BtnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnOpen.Image = ((System.Drawing.Image)(resources.GetObject("BtnOpen.Image")));
			this.BtnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnOpen.Name = "BtnOpen";
			this.BtnOpen.Size = new System.Drawing.Size(23, 22);
			this.BtnOpen.Text = "Open";
			this.BtnOpen.ToolTipText = "Open [Ctrl+O]";
			this.BtnOpen.Click += new System.EventHandler(this.BtnOpenClick);
			// 
			// BtnExtractAll
			// 
			this.BtnExtractAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnExtractAll.Image = ((System.Drawing.Image)(resources.GetObject("BtnExtractAll.Image")));
			this.BtnExtractAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnExtractAll.Name = "BtnExtractAll";
			this.BtnExtractAll.Size = new System.Drawing.Size(23, 22);
			this.BtnExtractAll.Text = "Extract All";
			this.BtnExtractAll.ToolTipText = "Extract All [Ctrl+A]";
			this.BtnExtractAll.Click += new System.EventHandler(this.BtnExtractAllClick);
			// 
			// BtnExtract
			// 
			this.BtnExtract.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnExtract.Image = ((System.Drawing.Image)(resources.GetObject("BtnExtract.Image")));
			this.BtnExtract.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnExtract.Name = "BtnExtract";
			this.BtnExtract.Size = new System.Drawing.Size(23, 22);
			this.BtnExtract.Text = "Extract";
			this.BtnExtract.ToolTipText = "Extract [Ctrl+E]";
			this.BtnExtract.Click += new System.EventHandler(this.BtnExtractClick);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			// 
			// BtnView
			// 
			this.BtnView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnView.Image = ((System.Drawing.Image)(resources.GetObject("BtnView.Image")));
			this.BtnView.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnView.Name = "BtnView";
			this.BtnView.Size = new System.Drawing.Size(23, 22);
			this.BtnView.Text = "View";
			this.BtnView.ToolTipText = "View [F3]";
			this.BtnView.Click += new System.EventHandler(this.BtnViewClick);
			// 
			// BtnTexture
			// 
			this.BtnTexture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnTexture.Image = ((System.Drawing.Image)(resources.GetObject("BtnTexture.Image")));
			this.BtnTexture.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnTexture.Name = "BtnTexture";
			this.BtnTexture.Size = new System.Drawing.Size(23, 22);
			this.BtnTexture.ToolTipText = "Texture viewer backcolor";
			this.BtnTexture.Click += new System.EventHandler(this.BtnTextureClick);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// BtnPack
			// 
			this.BtnPack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnPack.Image = ((System.Drawing.Image)(resources.GetObject("BtnPack.Image")));
			this.BtnPack.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnPack.Name = "BtnPack";
			this.BtnPack.Size = new System.Drawing.Size(23, 22);
			this.BtnPack.Text = "Pack";
			this.BtnPack.ToolTipText = "Pack [Ctrl+P]";
			this.BtnPack.Click += new System.EventHandler(this.BtnPackClick);
			// 
			// BtnUnpack
			// 
			this.BtnUnpack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnUnpack.Image = ((System.Drawing.Image)(resources.GetObject("BtnUnpack.Image")));
			this.BtnUnpack.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnUnpack.Name = "BtnUnpack";
			this.BtnUnpack.Size = new System.Drawing.Size(23, 22);
			this.BtnUnpack.Text = "Unpack";
			this.BtnUnpack.ToolTipText = "Unpack [Ctrl+U]";
			this.BtnUnpack.Click += new System.EventHandler(this.BtnUnpackClick);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// Progress
			// 
			this.Progress.Name = "Progress";
			this.Progress.Size = new System.Drawing.Size(100, 22);
			this.Progress.Step = 1;
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// BtnSite
			// 
			this.BtnSite.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnSite.Image = ((System.Drawing.Image)(resources.GetObject("BtnSite.Image")));
			this.BtnSite.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnSite.Name = "BtnSite";
			this.BtnSite.Size = new System.Drawing.Size(23, 22);
			this.BtnSite.Text = "Web";
			this.BtnSite.Click += new System.EventHandler(this.BtnSiteClick);
			// 
			// BtnAbout
			// 
			this.BtnAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.BtnAbout.Image = ((System.Drawing.Image)(resources.GetObject("BtnAbout.Image")));
			this.BtnAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BtnAbout.Name = "BtnAbout";
			this.BtnAbout.Size = new System.Drawing.Size(23, 22);
			this.BtnAbout.Text = "About";
			this.BtnAbout.Click += new System.EventHandler(this.BtnAboutClick);
			// 
			// List
			// 
			this.List.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnName,
            this.ColumnSize,
            this.ColumnDate});
			this.List.Dock = System.Windows.Forms.DockStyle.Fill;
			this.List.FullRowSelect = true;
			this.List.HideSelection = false;
			this.List.Location = new System.Drawing.Point(0, 25);
			this.List.Name = "List";
			this.List.Size = new System.Drawing.Size(392, 219);
			this.List.SmallImageList = this.ImageList;
			this.List.TabIndex = 1;
			this.List.UseCompatibleStateImageBehavior = false;
			this.List.View = System.Windows.Forms.View.Details;
			this.List.SelectedIndexChanged += new System.EventHandler(this.List_SelectedIndexChanged);
			this.List.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListKeyDown);
			this.List.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListMouseDown);
			// 
			// ColumnName
			// 
			this.ColumnName.Text = "Name";
			this.ColumnName.Width = 135;
			// 
			// ColumnSize
			// 
			this.ColumnSize.Text = "Size";
			this.ColumnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.ColumnSize.Width = 90;
			// 
			// ColumnDate
			// 
			this.ColumnDate.Text = "Date";
			this.ColumnDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.ColumnDate.Width = 129;
			// 
			// ImageList
			// 
			this.ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
			this.ImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.ImageList.Images.SetKeyName(0, "folder.png");
			this.ImageList.Images.SetKeyName(1, "app.png");
			// 
			// Status
			// 
			this.Status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.LabelFile});
			this.Status.Location = new System.Drawing.Point(0, 244);
			this.Status.Name = "Status";
			this.Status.Size = new System.Drawing.Size(392, 22);
			this.Status.TabIndex = 2;
			this.Status.Text = "statusStrip1";
			// 
			// LabelFile
			// 
			this.LabelFile.Name = "LabelFile";
			this.LabelFile.Size = new System.Drawing.Size(15, 17);
			this.LabelFile.Text = "..";
			// 
			// Main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 266);
			this.Controls.Add(this.List);
			this.Controls.Add(this.ToolBar);
			this.Controls.Add(this.Status);
			this.KeyPreview = true;
			this.Name = "Main";
			this.Text = "Arma Pbo View";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Main_FormClosed);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Main_KeyDown);
			this.Load += new System.EventHandler(this.Main_Load);
			this.ToolBar.ResumeLayout(false);
			this.ToolBar.PerformLayout();
			this.Status.ResumeLayout(false);
			this.Status.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.ToolStrip ToolBar;
		private System.Windows.Forms.ToolStripButton BtnExit;
		private System.Windows.Forms.ToolStripButton BtnOpen;
		private System.Windows.Forms.ListView List;
		private System.Windows.Forms.ColumnHeader ColumnName;
		private System.Windows.Forms.ColumnHeader ColumnSize;
		private System.Windows.Forms.ColumnHeader ColumnDate;
		private System.Windows.Forms.ImageList ImageList;
		private System.Windows.Forms.StatusStrip Status;
		private System.Windows.Forms.ToolStripStatusLabel LabelFile;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton BtnExtractAll;
		private System.Windows.Forms.ToolStripButton BtnUnpack;
		private System.Windows.Forms.ToolStripButton BtnPack;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripProgressBar Progress;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton BtnSite;
		private System.Windows.Forms.ToolStripButton BtnAbout;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripButton BtnView;
		private System.Windows.Forms.ToolStripButton BtnExtract;
		private System.Windows.Forms.ToolStripButton BtnTexture;
	}
}
