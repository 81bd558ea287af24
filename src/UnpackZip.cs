/*
 * Extracts the XML files from a zip archive, and from zip archives nested inside it at any depth,
 * into a temporary folder. For each file it records the extracted path and a protocol path of the
 * form archive#entry or archive#inner.zip#entry. Each archive is unpacked into a subfolder named
 * after it. Entries that are neither .xml nor .zip, and entries that resolve outside that
 * subfolder, are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Support
{
  internal static class UnpackZip
  {
    public static void Unpack(string filePath, string tmpDirPath, Dictionary<string, string> xmlPaths)
    {
      ExtractZipFile(filePath, filePath, tmpDirPath, xmlPaths);
    }      

    private static bool IsInsideFolder(string folder, string entryName)
    {
      try
      {
        // The trailing separator stops a sibling folder such as C:\t\ab from matching the folder
        // C:\t\a. An entry like ..\x.xml resolves to C:\t\x.xml and is rejected, and a path that
        // cannot be resolved also counts as outside.
        string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string target = Path.GetFullPath(Path.Combine(folder, entryName));
        return target.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception)
      {
        return false;
      }
    }

    private static void ExtractFile(ZipFile zf, ZipEntry zipEntry, string outFolder, ref string fullZipToPath, ref string directoryName)
    {
      byte[] buffer = new byte[4096];	// 4K is optimum
      Stream zipStream = zf.GetInputStream(zipEntry);
      fullZipToPath = Path.Combine(outFolder, zipEntry.Name);
      directoryName = Path.GetDirectoryName(fullZipToPath);
      if (directoryName.Length > 0) Directory.CreateDirectory(directoryName);
      using (FileStream streamWriter = File.Create(fullZipToPath))
      {
        StreamUtils.Copy(zipStream, streamWriter, buffer);
      }
    }

    private static void ExtractZipFile(string archiveFullPath, string protocolPath, string outFolder, Dictionary<string, string> xmlFiles)
    {
      ZipFile zf = null;
      try
      {
        FileStream fs = File.OpenRead(archiveFullPath);
        zf = new ZipFile(fs);

        FileInfo fi = new FileInfo(archiveFullPath);
        string archiveDir = Path.GetFileNameWithoutExtension(fi.Name);
        // Each archive's entries land under a folder named after that archive.
        outFolder = Path.Combine(outFolder, archiveDir);
        Directory.CreateDirectory(outFolder);

        foreach (ZipEntry zipEntry in zf)
        {
          if (!zipEntry.IsFile) continue;
          if (!IsInsideFolder(outFolder, zipEntry.Name)) continue;

          if (zipEntry.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
          {
            string fullZipToPath = null;
            string directoryName = null;
            ExtractFile(zf, zipEntry, outFolder, ref fullZipToPath, ref directoryName);
            string protoPath = protocolPath + @"#" + zipEntry.Name;
            // Add throws on a repeated extracted path, and that ends the whole extraction.
            xmlFiles.Add(fullZipToPath, protoPath);
            continue;
          }

          if (zipEntry.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
          {
            string fullZipToPath = null;
            string directoryName = null;
            ExtractFile(zf, zipEntry, outFolder, ref fullZipToPath, ref directoryName);
            // The nested zip stays extracted beside its siblings and is unpacked into a folder
            // next to it; its protocol path extends the parent's protocol path with #name.
            ExtractZipFile(fullZipToPath, protocolPath + @"#" + zipEntry.Name, directoryName, xmlFiles);
            continue;
          }
        }
      }
      finally
      {
        if (zf != null)
        {
          // Making the ZipFile the owner of the stream lets Close release the file opened above as
          // well.
          zf.IsStreamOwner = true;
          zf.Close();
        }
      }
    }
  }
}
