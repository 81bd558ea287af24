/*
 * Scans a folder tree of documents and records each one through callbacks supplied by the caller.
 * The instruction blocks are parsed once, in the constructor. For every .xml file, and every .xml
 * inside a .zip, GetDocInfo runs those instructions over the document to pull out the type, object
 * definition and date, and addInfo stores them. presentInfo is asked first, so files that are
 * already recorded are not parsed again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Support.Properties;

namespace Support
{
  //Заполняет таблицу userdoc_info на основании информации из xml-документов
  internal class UserDocFiller
  {
    private NodeInfoParser NodeParser;

    public UserDocFiller()
    {
      NodeParser = new NodeInfoParser();
      try
      {
        // A parse failure is only shown to the user; if nothing was parsed, GetDocInfo then
        // returns null for every file.
        NodeParser.Parse(FileSystemRepository.GetInstance().GetFindParamsPath());
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
    }

    // Представляет всё то, что можно получить из заполнения базового ноль. К примеру, дата или тип документа
    private class DocInnerInfo
    {
      // тип документа
      public string TypeDoc { get; set; }
      // Объект определения
      public string ObjDef { get; set; }
      // дата документа
      public DateTime? DocDate { get; set; }
    }

    // Заполняет базу с информацией о документах, возвращает true при успешном заполнении
    public bool FillDocs(ProgressBar progress, Func<string, bool> presentInfo, Func<string, string, string, DateTime?, bool> addInfo, string path = null)
    {
      bool res = false;
      // With no path given, the base directory from the repository is scanned.
      if (path == null) path = FileSystemRepository.GetInstance().GetBaseDirPath();
      if (string.IsNullOrEmpty(path)) return res;

      if (!Directory.Exists(path)) return false;
      var wait = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;

      // Files are counted in a separate pass only when a progress bar is given, and if the tree
      // holds no files the method returns false.
      long filesCount = 0;
      if (progress != null)
      {
        FileSystemRepository.GetInstance().ForEachFileInDir(
          new DirectoryInfo(path),
          fi =>
          {
            ++filesCount;
            return true;
          });
        Cursor.Current = wait;

        if (filesCount < 1) return res;
      }

      if (progress != null)
      {
        progress.Visible = true;
        progress.Value = 0;
        progress.Minimum = 0;
        // Clamped because ProgressBar.Maximum is an int.
        progress.Maximum = filesCount > int.MaxValue ? int.MaxValue : (int)filesCount;
      }

      FileSystemRepository.GetInstance().ForEachFileInDir(
        new DirectoryInfo(path),
        fi =>
        {
          if (progress != null)
          {
            progress.PerformStep();
            // The bar goes back to 0 once it is full, so it cycles instead of staying at the end.
            if (progress.Value == progress.Maximum) progress.Value = 0;
          }
          // The result is true if any file was already present or was newly added.
          if (ProcessFile(fi, presentInfo, addInfo)) res = true;
          return true;
        });

      if (progress != null) progress.Visible = false;
      else Cursor.Current = wait;
      return res;
    }

    private bool ProcessFile(FileInfo fi, Func<string, bool> presentInfo, Func<string, string, string, DateTime?, bool> addInfo)
    {
      bool result = false;
      if (fi.Extension.Equals(".xml", StringComparison.InvariantCultureIgnoreCase))
      {
        // A file that is already recorded counts as a success without being parsed.
        if (presentInfo(fi.FullName)) return true;
        DocInnerInfo docInfo = GetDocInfo(fi.FullName);
        if (docInfo != null && addInfo(fi.FullName, docInfo.TypeDoc, docInfo.ObjDef, docInfo.DocDate)) result = true;
        return result;
      }

      if (fi.Extension.Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
      {
        if (presentInfo(fi.FullName)) return true;
        // A fresh folder named by a GUID keeps the extractions of different archives apart; if it
        // cannot be created, the archive is skipped with false.
        string tmpDir = Path.GetTempPath() + Guid.NewGuid().ToString();
        DirectoryInfo tmpDirInfo = null;
        try { tmpDirInfo = Directory.CreateDirectory(tmpDir); }
        catch (Exception) { }
        if (tmpDirInfo == null) return false;

        Dictionary<string, string> filesInfo = new Dictionary<string, string>();
        // For archives the record is stored under the "archive#entry" path rather than the
        // temporary extracted path. An archive that cannot be read in full is skipped, and the
        // scan goes on.
        try { UnpackZip.Unpack(fi.FullName, tmpDirInfo.FullName, filesInfo); }
        catch (Exception) { filesInfo.Clear(); }
        foreach (KeyValuePair<string, string> keyVal in filesInfo)
        {
          DocInnerInfo docInfo = GetDocInfo(keyVal.Key);
          if (docInfo != null && addInfo(keyVal.Value, docInfo.TypeDoc, docInfo.ObjDef, docInfo.DocDate)) result = true;
        }

        // Cleanup errors are ignored.
        try { tmpDirInfo.Delete(true); }
        catch (Exception) { }
      }
      return result;
    }

    //Заполняет информацию о документе по пути к xml-файлу, возвращает null при неудаче, или объект с заполненными данными
    private DocInnerInfo GetDocInfo(string  filePath)
    {
      // With no instruction blocks, nothing can be extracted.
      if (NodeParser.IsEmpty()) return null;

      // A new filler is built for each document on top of the shared instruction parser.
      NodeFiller filler = new NodeFiller(NodeParser);
      
      try
      {
        filler.FillInfo(filePath);
      }
      catch (Exception) { return null; }
      if (!filler.PresentFillInfo()) return null;
      string paramTypeDoc = filler.GetParamValue("TypeDoc");
      string paramObjDef = filler.GetParamValue("ObjDef");
      string paramDate = filler.GetParamValue("Date");
      // TypeDoc is the only required value; ObjDef may be null.
      if (string.IsNullOrEmpty(paramTypeDoc)) return null;
      DateTime? date = null;
      if (!string.IsNullOrEmpty(paramDate))
      try
      {
        // The date is parsed with the current culture. An unparsable date leaves DocDate null but
        // keeps the record.
        date = DateTime.Parse(paramDate);
      }
      catch (Exception) { }
      return new DocInnerInfo() { TypeDoc = paramTypeDoc, ObjDef = paramObjDef, DocDate = date };
    }
  }
}
