/*
 * Turns auto-start on or off by managing .lnk shortcuts in the user's Startup folder that point at
 * the running executable. Shortcut targets are read and written through the WScript.Shell COM
 * object. GetQuickFromFolder collects every shortcut whose target equals a given path.
 * SetMeAutoStart uses it to keep exactly one such shortcut when on and none when off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorroRix.Common;
using LorroRix.Utils;

namespace LorroRix.Module
{
    public class AutoRun
    {        
        private string systemStartPath => Environment.GetFolderPath(Environment.SpecialFolder.Startup);

        private string appAllPath => System.Diagnostics.Process.GetCurrentProcess().MainModule!.FileName;

        public void SetMeAutoStart(bool onOff = true)
        {
            if (onOff) //自动启动
            {
                //获取自身的所有快捷方式
                List<string> path = GetQuickFromFolder(systemStartPath, appAllPath);
                // Keeps the first match and deletes the rest; for example, three matches keep
                // path[0] and remove path[1] and path[2]. Exactly one match is left as it is.
                if (path.Count >= 2) //如果多于1个先删除多余的
                {
                    for (int i = 1; i < path.Count; i++)
                    {
                        DeleteFile(path[i]);
                    }
                }
                else if (path.Count < 1) //如果自身不存在则创建一个
                {
                    // Named CString.QuickName with the ExeName resource as its description. The
                    // bool returned by CreateShortcut is not checked.
                    CreateShortcut(systemStartPath, CString.QuickName, appAllPath, ResourceUtils.GetResource("ExeName"));
                }
            }
            else
            {
                //取消自动启动
                List<string> path = GetQuickFromFolder(systemStartPath, appAllPath);
                if (path.Count > 0)
                {
                    for (int i = 0; i < path.Count; i++)
                    {
                        DeleteFile(path[i]);
                    }
                }
            }
        }

        /// <summary>
        /// True when a start-up folder shortcut points at exePath (the older settings window asks).
        /// </summary>
        public bool GetAutoRunNew(string exePath)
        {
            return GetQuickFromFolder(systemStartPath, exePath).Count > 0;
        }

        private List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            List<string> list = new List<string>();
            list.Clear();
            // Only the top level of the folder is searched. Targets are compared with ==, an
            // ordinal case-sensitive match, so a target that differs from targetPath only in
            // letter case is not counted.
            string[] fileEntries = Directory.GetFiles(directory, "*.lnk");
            if (fileEntries == null || fileEntries.Length < 1)
            {
                return list;
            }
            for (int i = 0; i < fileEntries.Length; i++)
            {
                string path = GetAppPathFromQuick(fileEntries[i]);
                if (path == targetPath)
                {
                    list.Add(fileEntries[i]);
                }
            }
            return list;
        }

        private string GetAppPathFromQuick(string shortcutPath)
        {
            if (File.Exists(shortcutPath))
            {
                // A new COM shell object is created for each shortcut read. A file that is gone by
                // now yields an empty string, which never equals an executable path, so it is
                // skipped.
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                dynamic shortcut = shell.CreateShortcut(shortcutPath);
                return shortcut.TargetPath;
            }
            return "";
        }

        private void DeleteFile(string path)
        {
            if (File.GetAttributes(path) == FileAttributes.Directory)
            {
                Directory.Delete(path, true);
            }
            else
            {
                File.Delete(path);
            }
        }

        private bool CreateShortcut(string directory, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The shortcut is written as "<shortcutName>.lnk" in the given folder, and the
                // folder is created first if it is missing.
                string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                dynamic shortcut = shell.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;
                // The working directory is the executable's own folder. The icon falls back to the
                // target when none is given, which is always the case from SetMeAutoStart.
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                shortcut.WindowStyle = 1;
                shortcut.Description = description;
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
                shortcut.Save();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including COM creation or Save, ends in a false return rather than
                // an exception.
                string str = ex.Message;
            }
            return false;
        }
    }
}
