using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Collections.ObjectModel;

namespace PboView
{
	// класс ПБО файла
    public class PBO
    {
        public static byte[] header = new byte[] { 0, (byte)'s', (byte)'r', (byte)'e', (byte)'V' };

        private string FFileName;
        private string FDirName;
        private long FDataBegin;
        private string FPrefix = "";
        private Collection<PboEntry> FCollection;

        public string FileName
        {
            get { return FFileName; }
        }

        public string DirectoryName
        {
            get { return FDirName; }
        }

        public Collection<PboEntry> Collection
        {
            get { return FCollection; }
        }

        public string Prefix
        { 
            get { return FPrefix; }
            set { FPrefix = value; }
        }

        public long DataBegin
        {
            get { return FDataBegin; }
        }

        // создание ПБО из файла (просмотр) !
        // загрузка индексов записей в таблицу
        public PBO(string FileName)
        {
            FDirName = Path.GetDirectoryName(FileName);
            FFileName = FileName;

            try
            {
                using (FileStream stream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                {
                    LoadEntries(stream);
                }
            }
            catch (Exception e)
            {
                // Only the message is kept. The original exception type and stack trace are lost.
                throw new Exception(e.Message);
            }
        }

        public PBO(string DirectoryName, string FileExt)
        {
            FDirName = DirectoryName;
            // FileName is the directory path with the extension appended directly, e.g. "C:\mod"
            // and ".pbo" give "C:\mod.pbo".
            FFileName = DirectoryName + FileExt;
            LoadEntries(DirectoryName);
        }

        private void LoadEntries(string DirectoryName)
        {
            ArrayList FEntries = new ArrayList();

            CreateCollection(DirectoryName, FEntries);

            PboEntry[] FEntries2 = new PboEntry[FEntries.Count];
            for (int i = 0; i < FEntries2.Length; i++)
                FEntries2[i] = new PboEntry((string)FEntries[i], DirectoryName.Length);

            FCollection = new Collection<PboEntry>(FEntries2);
        }

        private void CreateCollection(string DirectoryName, ArrayList FEntries)
        {
            string[] FileList = Directory.GetFiles(DirectoryName);
            foreach (string file in FileList)
            {
                // A "$PREFIX$" file in the root, matched case-insensitively, supplies the prefix
                // and is not listed as an entry. Only the root level is checked; subfolders are
                // added whole.
                if (Path.GetFileName(file).ToUpper() == "$PREFIX$")
                    using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        byte[] FPrefixBytes = new byte[stream.Length];
                        stream.Read(FPrefixBytes, 0, FPrefixBytes.Length);
                        FPrefix = Encoding.Default.GetString(FPrefixBytes);
                    }
                else
                {
                    FEntries.Add(file);
                }
            }

            string[] DirectoryList = Directory.GetDirectories(DirectoryName);
            foreach (string Current in DirectoryList)
            {
                GetFilesRecur(Current, FEntries);
            }

        }

        private void GetFilesRecur(string directory, ArrayList FEntries)
        {
            string[] FilesList = Directory.GetFiles(directory);
            FEntries.AddRange(FilesList);

            string[] SubdirectoryList = Directory.GetDirectories(directory);
            foreach (string subdirectory in SubdirectoryList)
            {
                GetFilesRecur(subdirectory, FEntries);
            }
        }

        // собственно парсинг ПБО-файла
        private void LoadEntries(FileStream stream)
        {
            // Files under 50 bytes are left unparsed, so Collection stays null.
            if (stream.Length < 50) // слишком короткий файл вообще на пбо не похож, но тогда его и открывать не надо будет!
                return;

            byte[] magic = new byte[header.Length];
            stream.Read(magic, 0, magic.Length);
            // Without the magic header, the table is parsed from offset zero.
            if (Encoding.ASCII.GetString(magic) != Encoding.ASCII.GetString(header))  // если файл не из ArmA
                                                                                         // переставляем курсор в начало
                stream.Seek(0, SeekOrigin.Begin);
            else
            { // если всё-таки из ArmA - ищем префикс и стартовую позицию таблицы
                byte[] window = new byte[100];
                long pos = stream.Position;
                int index;
                stream.Read(window, 0, window.Length);
                string text = Encoding.ASCII.GetString(window);
                // The 100 bytes after the magic are searched as text. With "PREFIX" found, the
                // value starts 7 characters later and ends at the next zero byte. The position
                // then moves past that zero.
                index = text.ToUpper().IndexOf("PREFIX");
                if (index < 0)
                {
                    // With "PRODUCT", the value is skipped over the same way, but the prefix stays
                    // empty.
                    index = text.ToUpper().IndexOf("PRODUCT");
                    if (index < 0)
                    {
                        // Without either keyword, reading resumes at the key/value list 16 bytes
                        // past the magic.
                        pos += 16;
                        FPrefix = "";
                    }
                    else
                    {
                        pos += index + 8;
                        text = text.Substring(index + 8);
                        index = text.IndexOf((char)0);
                        text = text.Substring(0, index);
                        FPrefix = "";
                        pos += index + 1;
                    }
                }
                else
                {
                    pos += index + 7;
                    text = text.Substring(index + 7);
                    index = text.IndexOf((char)0);
                    // A value that runs past the window is read on from the stream up to its zero.
                    if (index < 0)
                    {
                        stream.Seek(pos + text.Length, SeekOrigin.Begin);
                        for (int c; (c = stream.ReadByte()) > 0; ) text += (char)c;
                        index = text.Length;
                    }
                    FPrefix = text.Substring(0, index);
                    pos += index + 1;
                }
                stream.Seek(pos, SeekOrigin.Begin);
                // Any further key/value pairs are skipped, up to the empty key that ends the list.
                while (stream.ReadByte() > 0)
                {
                    while (stream.ReadByte() > 0) ;
                    while (stream.ReadByte() > 0) ;
                }

                // там часто, оказывается, могут быть лишние нулевые символы. Пропускаем их
                while (stream.ReadByte() == 0) ;
                // The loop always consumes one non-zero byte, the first character of the first
                // entry name, so it steps back one byte.
                stream.Seek(-1, SeekOrigin.Current);
            }

            // тут начинается разбор собственно табилцы
            ArrayList FEntries = new ArrayList();
            PboEntry entry;
            // An entry with an empty name ends the table. The terminator's header fields are
            // consumed too, so the stream sits at the first data byte.
            while (true)
            {
                entry = new PboEntry(stream);
                if (entry.FileName == "")
                    break;
                else
                    FEntries.Add(entry);
            }
            // Everything read so far is the table; data blobs follow in table order, so each
            // entry's Offset is DataBegin plus the sizes of all earlier entries. For example,
            // sizes 10 and 20 give offsets DataBegin, DataBegin+10 and DataBegin+30.
            FDataBegin = stream.Position;
            PboEntry[] FEntries2 = new PboEntry[FEntries.Count];
            long cpos = FDataBegin;
            for (int i = 0; i < FEntries2.Length; i++)
            {
                FEntries2[i] = (PboEntry)FEntries[i];
                FEntries2[i].Offset = cpos;
                cpos += FEntries2[i].Size;
            }
            FCollection = new Collection<PboEntry>(FEntries2);
        }
    }

	// класс, описывающий одну запись в оглавлении ПБО
    public class PboEntry
    {
        public string FileName;
        public int PackMethod;
        public int OriginalSize;
        public int ReservedForInternalUse;
        public DateTime DataTimeStamp;
        public long Size;
        public long Offset;

        public PboEntry(FileStream stream)
        {
            // The name is searched within the next 1024 bytes. Then the stream seeks to just past
            // its zero terminator, because the read above went further. Names are assumed to be
            // single-byte in Encoding.Default, so the character count equals the byte count.
            long pos = stream.Position;
            byte[] buffer = new byte[1024];
            stream.Read(buffer, 0, buffer.Length);
            string text = Encoding.Default.GetString(buffer);
            FileName = text.Substring(0, text.IndexOf((char)0));
            pos += FileName.Length + 1;
            stream.Seek(pos, SeekOrigin.Begin);
            // The reader is not disposed, because disposing it would close the shared stream.
            BinaryReader reader = new BinaryReader(stream);
            PackMethod = reader.ReadInt32();
            OriginalSize = reader.ReadInt32();
            ReservedForInternalUse = reader.ReadInt32();
            // The timestamp is a signed 32-bit count of seconds since 1970-01-01.
            DataTimeStamp = DateTime.Parse("1970-01-01 00:00:00").AddSeconds(reader.ReadInt32());
            Size = reader.ReadInt32();

            // Only uncompressed entries, with the three fields all zero, are accepted. Any other
            // value rejects the whole file.
            if (PackMethod != 0 || OriginalSize != 0 || ReservedForInternalUse != 0 || Size > Math.Pow(2, 32))
                throw new Exception("It seems that it isn't ArmA pbo");
        }

        /// <summary>
        /// The offset is the root directory length. Cutting it off, turning separators into '\' and
        /// dropping leading ones gives the relative name, e.g. root "C:\a" and file "C:\a\b\c.txt" give "b\c.txt".
        /// </summary>
        public PboEntry(string file, int offset)
        {
            string FName = file.Substring(offset).Replace(Path.DirectorySeparatorChar, '\\');
            while (FName[0] == '\\') FName = FName.Remove(0, 1);
            FileName = FName;
            PackMethod = 0;
            OriginalSize = 0;
            ReservedForInternalUse = 0;
            FileInfo FileInfo = new FileInfo(file);
            DataTimeStamp = FileInfo.LastWriteTime;
            Size = FileInfo.Length;
        }
    }
}
