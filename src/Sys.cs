/*
 * Turns the open archive's flat entry list into two in-memory tables that model a folder tree, and
 * copies settings to and from the native texture viewer. ReloadPboTable reads the shared
 * ViewPbo.FPbo and fills ParentTable with one row per distinct folder and PboTable with one row
 * per entry, plus copies of those folder rows. Each row links to its folder through PARENT, with
 * -1 for the root. The colour and size helpers move values between Rows[0] of FSettings and the
 * viewer, ignoring failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace PboView
{
    public class ViewPbo
    {
        /// <summary>
        /// Every reader checks this field and its Collection for null before use.
        /// </summary>
        public static PBO FPbo;
    }

    public class Sys
    {
        static DataTable FPboTable;
        static DataTable FParentTable;

        /// <summary>
        /// Built on first access. ID is the primary key, so adding a second row with an existing ID
        /// throws.
        /// </summary>
        public static DataTable PboTable
        {
            get
            {
                if (FPboTable == null)
                {
                    FPboTable = new DataTable("PBO");

                    DataColumn colID = new DataColumn("ID", typeof(int));
                    DataColumn colPARENT = new DataColumn("PARENT", typeof(int));
                    DataColumn colOWNER = new DataColumn("OWNER", typeof(int));
                    DataColumn colNAME = new DataColumn("NAME", typeof(string));
                    DataColumn colSIZE = new DataColumn("SIZE", typeof(long));
                    DataColumn colOFFSET = new DataColumn("OFFSET", typeof(long));
                    DataColumn colDATE = new DataColumn("DATE", typeof(DateTime));
                    DataColumn colFOLDER = new DataColumn("FOLDER", typeof(bool));

                    FPboTable.Columns.AddRange(new DataColumn[] {
                    colID,
                    colPARENT,
                    colOWNER,
                    colNAME,
                    colSIZE,
                    colOFFSET,
                    colDATE,
                    colFOLDER});

                    FPboTable.PrimaryKey = new DataColumn[] { colID };
                }
                return FPboTable;
            }
        }

        /// <summary>
        /// Uses the same schema as PboTable so that its rows can be imported there; it holds folder
        /// rows only.
        /// </summary>
        public static DataTable ParentTable
        {
            get
            {
                if (FParentTable == null)
                {
                    FParentTable = new DataTable("PRN");

                    DataColumn colID = new DataColumn("ID", typeof(int));
                    DataColumn colPARENT = new DataColumn("PARENT", typeof(int));
                    DataColumn colOWNER = new DataColumn("OWNER", typeof(int));
                    DataColumn colNAME = new DataColumn("NAME", typeof(string));
                    DataColumn colSIZE = new DataColumn("SIZE", typeof(long));
                    DataColumn colOFFSET = new DataColumn("OFFSET", typeof(long));
                    DataColumn colDATE = new DataColumn("DATE", typeof(DateTime));
                    DataColumn colFOLDER = new DataColumn("FOLDER", typeof(bool));

                    FParentTable.Columns.AddRange(new DataColumn[] {
                    colID,
                    colPARENT,
                    colOWNER,
                    colNAME,
                    colSIZE,
                    colOFFSET,
                    colDATE,
                    colFOLDER});

                    FParentTable.PrimaryKey = new DataColumn[] { colID };
                }
                return FParentTable;
            }
        }

        /// <summary>
        /// Rebuilds both tables from the open archive. Each entry path is split on '\', the archive's
        /// separator; every folder level becomes one row in ParentTable and the entry itself one
        /// row in PboTable. Folder rows are copied into PboTable at the end, so PboTable holds
        /// files and folders together.
        /// </summary>
        public static void ReloadPboTable()
        {
            // Both tables are emptied first; with no archive open, they stay empty.
            PboTable.Clear();
            ParentTable.Clear();

            if (ViewPbo.FPbo != null && ViewPbo.FPbo.Collection != null)
            {
                for (int t = 0; t < ViewPbo.FPbo.Collection.Count; t++)
                {
                    PboEntry pe = ViewPbo.FPbo.Collection[t];
                    string fn = pe.FileName;

                    string[] names = fn.Split('\\');

                    // Holds the folder IDs along this entry's path, one per level, so li[nm - 1]
                    // is the parent of level nm.
                    ArrayList li = new ArrayList();

                    if (names.Length > 1)
                    {
                        for (int nm = 0; nm < names.Length - 1; nm++)
                        {
                            // Looks for an existing folder with this name under the same parent;
                            // single quotes are doubled to keep the filter valid. For "a\b\c.txt"
                            // in empty tables, level 0 finds nothing and gets ID 0 under -1, level
                            // 1 gets ID 1 under 0, and the file row below gets ID 2 under parent
                            // 1.
                            DataRow[] r = ParentTable.Select(String.Format("[NAME] = '{0}' and [PARENT] = {1} and [FOLDER] = true", names[nm].Replace("'", "''"), nm > 0 ? (int)li[nm - 1] : -1));

                            if (r.Length == 0)
                            {
                                DataRow nr = ParentTable.NewRow();
                                nr["ID"] = GetNewID();
                                nr["PARENT"] = nm > 0 ? (int)li[nm - 1] : -1;
                                nr["NAME"] = names[nm];
                                nr["FOLDER"] = true;
                                ParentTable.Rows.Add(nr);
                                li.Add((int)nr["ID"]);
                            }
                            else if (r.Length == 1)
                            {
                                li.Add((int)r[0]["ID"]);
                            }
                        }
                    }

                    DataRow nrw = PboTable.NewRow();
                    nrw["ID"] = GetNewID();
                    // names.Length - 2 indexes the deepest folder in the path; a name with no
                    // separator lands under the root.
                    nrw["PARENT"] = names.Length > 1 ? (int)li[names.Length - 2] : -1;
                    // Stores the position in FPbo.Collection, the same index the View and
                    // ViewTexture constructors look up.
                    nrw["OWNER"] = t;
                    nrw["NAME"] = names[names.Length - 1];
                    nrw["SIZE"] = pe.Size;
                    nrw["OFFSET"] = pe.Offset;
                    nrw["DATE"] = pe.DataTimeStamp;
                    nrw["FOLDER"] = false;
                    PboTable.Rows.Add(nrw);
                }

                // Folder rows are appended after all file rows and keep their IDs and PARENT
                // links.
                foreach (DataRow dr in ParentTable.Rows)
                {
                    PboTable.ImportRow(dr);
                }
            }
        }

        /// <summary>
        /// An ID is the total number of rows added so far, so within one reload IDs run 0, 1, 2, …
        /// across both tables without repeats; after Clear, numbering restarts at 0.
        /// </summary>
        static private int GetNewID()
        {
            return PboTable.Rows.Count + ParentTable.Rows.Count;
        }

        /// <summary>
        /// Scans linearly for the item whose Tag row has this ID, skipping items without a DataRow
        /// tag. Returns 0 when nothing matches, the same result as a match on the first item.
        /// </summary>
        public static int ListView_ItemIndexFind(ListView List, int ID)
        {
            int res = 0;
            for (int t = 0; t < List.Items.Count; t++)
            {
                if (List.Items[t].Tag is DataRow)
                {
                    DataRow dr = (DataRow)List.Items[t].Tag;
                    if ((int)dr["ID"] == ID)
                    {
                        res = t;
                        break;
                    }
                }
            }
            return res;
        }

        public static Settings FSettings;

        /// <summary>
        /// A DBNull colour value fails the float cast, and then no colour is sent.
        /// </summary>
        public static void SetTextColor()
        {
            try
            {
                ViewTexture.SetBackground((float)Sys.FSettings.SET.Rows[0]["R"],
                                             (float)Sys.FSettings.SET.Rows[0]["G"],
                                             (float)Sys.FSettings.SET.Rows[0]["B"]);
            }
            catch { }
        }

        public static void GetTextColor()
        {
            try
            {
                float r, g, b;
                ViewTexture.GetBackground(out r, out g, out b);

                Sys.FSettings.SET.Rows[0]["R"] = r;
                Sys.FSettings.SET.Rows[0]["G"] = g;
                Sys.FSettings.SET.Rows[0]["B"] = b;
            }
            catch { }
        }

        /// <summary>
        /// If any stored value is missing or the call fails, it retries with 0, 0, 512, 512.
        /// </summary>
        public static void SetSize()
        {
            bool err = false;
            try
            {
                int l = (int)Sys.FSettings.SET.Rows[0]["L"];
                int t = (int)Sys.FSettings.SET.Rows[0]["T"];
                int w = (int)Sys.FSettings.SET.Rows[0]["W"];
                int h = (int)Sys.FSettings.SET.Rows[0]["H"];

                ViewTexture.SetSize(l, t, w, h);
            }
            catch 
            { 
                err = true;
            }

            if (err)
            {
                try
                {
                    // The fallback can fail too, for example when texture.dll cannot be loaded,
                    // and that error is ignored.
                    ViewTexture.SetSize(0, 0, 512, 512);
                }
                catch { }
            }
        }

        /// <summary>
        /// Stores the viewer's current bounds in L, T, W and H for the next SetSize.
        /// </summary>
        public static void GetSize()
        {
            try
            {
                 int l, t, w, h;
                 ViewTexture.GetSize(out l, out t, out w, out h);

                 Sys.FSettings.SET.Rows[0]["L"] = l;
                 Sys.FSettings.SET.Rows[0]["T"] = t;
                 Sys.FSettings.SET.Rows[0]["W"] = w;
                 Sys.FSettings.SET.Rows[0]["H"] = h;
            }
            catch { }
        }
    }
}
