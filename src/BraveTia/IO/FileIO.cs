using System.IO;

namespace BraveTia.IO
{
    public static class FileIO
    {
        /// <summary>
        /// Writes a script's text to folder/fileName, creating the folder when it is missing.
        /// </summary>
        public static void WriteScript(string script, string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), script);
        }
    }
}
