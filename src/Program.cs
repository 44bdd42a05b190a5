using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace PboView
{
    /// <summary>
    /// Структура, действующая как контейнерный класс для получения доступа к различным свойствам определенного файла.
    /// </summary>
    public struct SHFILEINFO
    {
    	///<summary>Описатель значка для файла</summary> 
    	public IntPtr hIcon;
    	///<summary>Индекс значка</summary> 
    	public IntPtr iIcon;
        ///<summary>Атрибуты файла</summary> 
        public uint dwAttributes;
        /// <summary>
        /// Отображаемое имя файла
        /// </summary>
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=260)]
        public string szDisplayName;
        /// <summary>
        /// Тип файла
        /// </summary>
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=80)]
        public string szTypeName;
    };

    /// <summary>
    /// Entry point; the command line arguments are passed to the main form.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms and the shell and file dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(String[] arguments)
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, or Windows Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Main(arguments));
        }        
    }
}
