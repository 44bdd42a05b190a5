/*
 * Holds the application's preferences as one row of a DataTable that is read from and written to
 * PboView.xml in the program folder. The constructor builds the columns and then loads; when
 * loading fails, a single empty row is created instead, so callers can always index Rows[0].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Data;

namespace PboView
{
    public class Settings
    {
        /// <summary>
        /// The columns must exist before ReadXml runs, because it fills this fixed schema rather
        /// than inferring one.
        /// </summary>
        private void InitializeComponent()
        {
            this.SET = new System.Data.DataTable("SET");
            this.FDataColumn0 = new System.Data.DataColumn("Left", typeof(System.Int32));
            this.FDataColumn1 = new System.Data.DataColumn("Top", typeof(System.Int32));
            this.FDataColumn2 = new System.Data.DataColumn("Width", typeof(System.Int32));
            this.FDataColumn3 = new System.Data.DataColumn("Height", typeof(System.Int32));
            this.FDataColumn4 = new System.Data.DataColumn("State", typeof(System.Int32));
            this.FDataColumn5 = new System.Data.DataColumn("Open", typeof(System.String));
            this.FDataColumn6 = new System.Data.DataColumn("Unpack", typeof(System.String));
            this.FDataColumn7 = new System.Data.DataColumn("Pack", typeof(System.String));
            this.FDataColumn8 = new System.Data.DataColumn("ColumnN", typeof(System.Int32));
            this.FDataColumn9 = new System.Data.DataColumn("ColumnS", typeof(System.Int32));
            this.FDataColumn10 = new System.Data.DataColumn("ColumnD", typeof(System.Int32));
            this.FDataColumn11 = new System.Data.DataColumn("VLeft", typeof(System.Int32));
            this.FDataColumn12 = new System.Data.DataColumn("VTop", typeof(System.Int32));
            this.FDataColumn13 = new System.Data.DataColumn("VWidth", typeof(System.Int32));
            this.FDataColumn14 = new System.Data.DataColumn("VHeight", typeof(System.Int32));
            this.FDataColumn15 = new System.Data.DataColumn("VState", typeof(System.Int32));
            this.FDataColumn16 = new System.Data.DataColumn("VFont", typeof(System.String));
            this.FDataColumn17 = new System.Data.DataColumn("Extract", typeof(System.String));
            this.FDataColumn18 = new System.Data.DataColumn("ExtractA", typeof(System.String));
            this.FDataColumn19 = new System.Data.DataColumn("R", typeof(System.Single));
            this.FDataColumn20 = new System.Data.DataColumn("G", typeof(System.Single));
            this.FDataColumn21 = new System.Data.DataColumn("B", typeof(System.Single));
            this.FDataColumn22 = new System.Data.DataColumn("L", typeof(System.Int32));
            this.FDataColumn23 = new System.Data.DataColumn("T", typeof(System.Int32));
            this.FDataColumn24 = new System.Data.DataColumn("W", typeof(System.Int32));
            this.FDataColumn25 = new System.Data.DataColumn("H", typeof(System.Int32));

            this.SET.Columns.AddRange(new System.Data.DataColumn[] {
            this.FDataColumn0,
            this.FDataColumn1,
            this.FDataColumn2,
            this.FDataColumn3,
            this.FDataColumn4,
            this.FDataColumn5,
            this.FDataColumn6,
            this.FDataColumn7,
            this.FDataColumn8,
            this.FDataColumn9,
            this.FDataColumn10,
            this.FDataColumn11,
            this.FDataColumn12,
            this.FDataColumn13,
            this.FDataColumn14,
            this.FDataColumn15,
            this.FDataColumn16,
            this.FDataColumn17,
            this.FDataColumn18,
            this.FDataColumn19,
            this.FDataColumn20,
            this.FDataColumn21,
            this.FDataColumn22,
            this.FDataColumn23,
            this.FDataColumn24,
            this.FDataColumn25});
        }

        public DataTable SET;
        private DataColumn FDataColumn0;
        private DataColumn FDataColumn1;
        private DataColumn FDataColumn2;
        private DataColumn FDataColumn3;
        private DataColumn FDataColumn4;
        private DataColumn FDataColumn5;
        private DataColumn FDataColumn6;
        private DataColumn FDataColumn7;
        private DataColumn FDataColumn8;
        private DataColumn FDataColumn9;
        private DataColumn FDataColumn10;
        private DataColumn FDataColumn11;
        private DataColumn FDataColumn12;
        private DataColumn FDataColumn13;
        private DataColumn FDataColumn14;
        private DataColumn FDataColumn15;
        private DataColumn FDataColumn16;
        private DataColumn FDataColumn17;
        private DataColumn FDataColumn18;
        private DataColumn FDataColumn19;
        private DataColumn FDataColumn20;
        private DataColumn FDataColumn21;
        private DataColumn FDataColumn22;
        private DataColumn FDataColumn23;
        private DataColumn FDataColumn24;
        private DataColumn FDataColumn25;

        public string FileSettings = Path.Combine(Application.StartupPath, "PboView.xml");

        public Settings()
        {
            InitializeComponent();
            LoadSettings();
        }

        void LoadSettings()
        {
            try
            {
                SET.ReadXml(FileSettings);
            }
            catch
            {
                CreateNewSettings();
            }
        }

        public void SaveSettings()
        {
            try
            {
                // Write errors are ignored, so a failed save drops the changes without notice.
                SET.WriteXml(FileSettings);
            }
            catch { }
        }

        void CreateNewSettings()
        {
            // Clear removes any rows a partial read left behind. The one new row holds DBNull in
            // every column, so readers cast its values inside try blocks.
            SET.Clear();

            SET.Rows.Add(SET.NewRow());
        }
    }
}
