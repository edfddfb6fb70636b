/*
 * Manages copies of files in the current user's Startup folder: SetStart copies a file there under
 * its own name, overwriting any existing copy, and DelStart deletes that name. GetCutFullPath
 * builds the same folder path for a given name.
 */
using System;
using System.IO;

namespace LorroRix
{
    class CShortcut
    {
        public string Write(string pathexe, string lnkName)
        {
            return "";
        }

        public string Read(string pathCut)
        {
            return "";
        }

        public void SetStart(string pathCut)
        {
            File.Copy(pathCut, Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + Path.GetFileName(pathCut), true);
        }

        public void DelStart(string pathCut)
        {
            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + Path.GetFileName(pathCut));
        }

        public string GetCutFullPath(string name)
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + name;
        }
    }
}
