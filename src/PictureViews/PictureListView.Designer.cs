namespace WeighbridgeModule.PictureViews
{
    partial class PictureListView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PictureListView));
            this.listPictures = new System.Windows.Forms.ListView();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnRefresh = new System.Windows.Forms.ToolStripButton();
            this.btnAddPictures = new System.Windows.Forms.ToolStripButton();
            this.btnDeletePicture = new System.Windows.Forms.ToolStripButton();
            this.labWarning = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listPictures
            // 
            this.listPictures.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listPictures.Location = new System.Drawing.Point(0, 31);
            this.listPictures.Name = "listPictures";
            this.listPictures.Size = new System.Drawing.Size(564, 378);
            this.listPictures.StateImageList = this.imageList2;
            this.listPictures.TabIndex = 3;
            this.listPictures.TileSize = new System.Drawing.Size(120, 100);
            this.listPictures.UseCompatibleStateImageBehavior = false;
            this.listPictures.View = System.Windows.Forms.View.Tile;
            this.listPictures.ItemActivate += new System.EventHandler(this.listPictures_ItemActivate);
            this.listPictures.SelectedIndexChanged += new System.EventHandler(this.listPictures_SelectedIndexChanged);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "SyncLocalModified.png");
            this.imageList2.Images.SetKeyName(1, "SyncInProgress.png");
            this.imageList2.Images.SetKeyName(2, "SyncFailed.png");
            this.imageList2.Images.SetKeyName(3, "SyncSucc.png");
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefresh,
            this.btnAddPictures,
            this.btnDeletePicture,
            this.labWarning});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(564, 31);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnRefresh.Image = global::WeighbridgeModule.Properties.Resources.Refresh;
            this.btnRefresh.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(74, 28);
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnAddPictures
            // 
            this.btnAddPictures.Image = global::WeighbridgeModule.Properties.Resources.AddPhoto;
            this.btnAddPictures.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnAddPictures.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddPictures.Name = "btnAddPictures";
            this.btnAddPictures.Size = new System.Drawing.Size(66, 28);
            this.btnAddPictures.Text = "Add...";
            this.btnAddPictures.Click += new System.EventHandler(this.btnAddPictures_Click);
            // 
            // btnDeletePicture
            // 
            this.btnDeletePicture.Image = global::WeighbridgeModule.Properties.Resources.Trash;
            this.btnDeletePicture.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnDeletePicture.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDeletePicture.Name = "btnDeletePicture";
            this.btnDeletePicture.Size = new System.Drawing.Size(68, 28);
            this.btnDeletePicture.Text = "Delete";
            this.btnDeletePicture.Click += new System.EventHandler(this.btnDeletePicture_Click);
            // 
            // labWarning
            // 
            this.labWarning.Image = global::WeighbridgeModule.Properties.Resources.Error;
            this.labWarning.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.labWarning.Name = "labWarning";
            this.labWarning.Size = new System.Drawing.Size(216, 28);
            this.labWarning.Text = "Uploaded images cannot be deleted.";
            // 
            // PictureListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listPictures);
            this.Controls.Add(this.toolStrip1);
            this.Name = "PictureListView";
            this.Size = new System.Drawing.Size(564, 409);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView listPictures;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnAddPictures;
        private System.Windows.Forms.ToolStripButton btnDeletePicture;
        private System.Windows.Forms.ToolStripLabel labWarning;
        private System.Windows.Forms.ToolStripButton btnRefresh;
    }
}
