/*
 * Static helpers for the archive folder path, folder copying and folder access. The archive folder
 * path is stored and read under a fixed key in the current user's registry. The access check reads
 * the folder's access rules and finds the user's groups through WMI. It then looks for a Deny rule
 * on the user or one of those groups that covers any of the rights it needs.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Support
{
  public static class Utils
  {
    #region Const fields

    private static readonly string CryptoUtilityRegKey = @"SOFTWARE\RalsaTro\CryptoUtility";

    private static readonly string ArchiveFolderPathRegKey = "ArchiveFolderPath";

    #endregion Const fields

    #region Extensions methods

    public static string GetArchiveFolderPath()
    {
      using (var key = Registry.CurrentUser.OpenSubKey(CryptoUtilityRegKey))
      {
        // A missing key gives an empty string; a value stored under another registry type gives
        // null through the as cast.
        return key == null ? string.Empty : (key.GetValue(ArchiveFolderPathRegKey, "") as string);
      }
    }

    public static void SaveArchiveFolderPath(string path)
    {
      // Opened writable so SetValue works. CreateSubKey is used only when the key is absent, and
      // the using block disposes whichever key was obtained.
      var key = Registry.CurrentUser.OpenSubKey(CryptoUtilityRegKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
      if (key == null)
      {
        key = Registry.CurrentUser.CreateSubKey(CryptoUtilityRegKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
      }
      using (key)
      {
        key.SetValue(ArchiveFolderPathRegKey, path);
      }
    }


    public static void CopyFolder(string srcFolder, string dstFolder)
    {
      if (!Directory.Exists(dstFolder))
      {
        Directory.CreateDirectory(dstFolder);
      }

      var files = Directory.GetFiles(srcFolder);
      foreach (string filePath in files)
      {
        string fileName = Path.GetFileName(filePath);
        string dstFilePath = Path.Combine(dstFolder, fileName);
        // The test looks at the whole path, not just the extension. Both "data.sdf" and any file
        // in a folder whose name holds ".sdf" are skipped, and existing target files are
        // overwritten.
        if (filePath.Contains(".sdf") == false)
          File.Copy(filePath, dstFilePath, true);
      }

      // Subfolders are copied recursively after the files, each into a same-named subfolder of the
      // target that the recursive call creates.
      var dierectories = Directory.GetDirectories(srcFolder);
      foreach (string subFolder in dierectories)
      {
        string subName = Path.GetFileName(subFolder);
        string dstSubfilder = Path.Combine(dstFolder, subName);
        CopyFolder(subFolder, dstSubfilder);
      }
    }

    // Check access to folder for current user
    // true if access is granted
    // false of access is denied
    public static bool CheckFolderAccess(string folder)
    {
      const FileSystemRights NeedRights = FileSystemRights.ReadData
        | FileSystemRights.WriteData
        | FileSystemRights.AppendData
        | FileSystemRights.ReadExtendedAttributes
        | FileSystemRights.WriteExtendedAttributes
        | FileSystemRights.ReadAttributes
        | FileSystemRights.WriteAttributes
        | FileSystemRights.Delete
        | FileSystemRights.ReadPermissions;

      DirectoryInfo dInfo = new DirectoryInfo(folder);
      if (!dInfo.Exists)
      {
        // A missing folder is created first, so the check can create it as a side effect; a
        // failure to create it throws out of the method.
        dInfo.Create();
      }
      DirectorySecurity security;
      try
      {
        security = dInfo.GetAccessControl();
      }
      catch (PlatformNotSupportedException)
      {
        // The platform keeps no access rules to read, so no rule can deny access.
        return true;
      }
      string domain = SystemInformation.UserDomainName;
      string user = SystemInformation.UserName;
      NTAccount ntAccount = new NTAccount(domain, user);
      var acessRules = security.GetAccessRules(true, true, typeof(NTAccount));
      foreach (FileSystemAccessRule rule in acessRules)
      {
        // The groups of the user as "domain\group", rebuilt for every rule; WMI failures are
        // swallowed and leave the list empty, so only rules naming the account directly are then
        // checked.
        var userGroups = new System.Collections.Generic.List<string>();
        try
        {
          var searchRequestBuilder = new System.Text.StringBuilder();
          searchRequestBuilder.AppendFormat(@"PartComponent=""Win32_UserAccount.Domain='{0}',Name='{1}'""", domain, user);
          ManagementObjectSearcher searcher = new ManagementObjectSearcher(
            new SelectQuery("Win32_GroupUser",
                            searchRequestBuilder.ToString()
            ));

          foreach (ManagementObject gr in searcher.Get())
          {
            ManagementPath path = new ManagementPath(gr["GroupComponent"].ToString());
            if (path.ClassName == "Win32_Group")
            {
              var group = new ManagementObject(path);
              userGroups.Add(string.Format(@"{0}\{1}", group["Domain"], group["Name"]));
            }
          }
        }
        catch (Exception)
        { }

        if ((rule.IdentityReference == ntAccount || userGroups.Contains(rule.IdentityReference.Value, StringComparer.OrdinalIgnoreCase)) 
          && rule.AccessControlType == AccessControlType.Deny)
        {
          FileSystemRights testRights = rule.FileSystemRights;
          // Any overlap counts: a rule denying only Delete returns false, while one denying only
          // ExecuteFile shares no bit with NeedRights and is passed over. Only Deny rules are
          // examined, so a folder with no matching rule reports true.
          if ((testRights & NeedRights) != 0)
          {
            return false;
          }
        }
      }
      return true;
    }
    #endregion Extensions methods
  }
}
