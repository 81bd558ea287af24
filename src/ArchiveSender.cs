/*
 * Sends a prepared request archive over a pipe and, when that fails, lets the user save it for a
 * later send. Send builds the request text from the parameters with the user's certificate, then
 * repeats the pipe send for as long as the user allows. Any failure that escapes ends in a Yes/No
 * prompt that can call SaveToFolder, which copies the archive and writes the parameters as XML
 * beside it. ValidateParams is a separate check of three required fields.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Support
{
  public class ArchiveSender
  {
    private readonly string _docDir;
    private readonly string _fileName;

    public ArchiveSender(string docDir, string fileName)
    {
      _docDir = docDir;
      _fileName = fileName;
    }
    
    /// <summary>
    /// Returns true only after a send completes, and false after any failure, whether or not the
    /// user then saved the data.
    /// </summary>
    public bool Send(RequestParams reqParams)
    {
      try
      {
        var serviceWrapper = new ServiceWrapper(CertificatesControl.GetInstance().UserCertificate);
        // ArhivePath is set before the request is built and stays set, so a later SaveToFolder
        // copies this archive.
        reqParams.ArhivePath = _fileName;
        string request = serviceWrapper.CreateRequest(reqParams);
        // Counts only IOExceptions: the first three are retried at once with no prompt, and from
        // the fourth on each one asks the user.
        int tryCount = 0;
        while (true)
        {
          try
          {
            var client = new PipeClient();
            client.SendMessage(_docDir, request, reqParams);
            break;
          }
          catch (TimeoutException)
          {
            // A timeout asks the user every time, and Cancel rethrows into the outer handler
            // below.
            if (MessageBox.Show(Support.Properties.Resources.PipeConnectFail, "Невозможно установить связь", MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
              throw;
          }
          catch(IOException)
          {
            ++tryCount;
            if (tryCount > 3 &&
                MessageBox.Show(Support.Properties.Resources.PipeConnectFail, "Невозможно установить связь", MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
              throw;
          }
        }
      }
      catch (Exception)
      {
        // Reached when the service wrapper or the request cannot be created, or when the user
        // cancels a retry prompt.
        if (MessageBox.Show("Отправить данные не удалось.Сохранить данные запроса для последующей отправки?", "Ошибка", MessageBoxButtons.YesNo) == DialogResult.Yes)
        {
          SaveToFolder(reqParams);
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Copies the archive into "&lt;chosen&gt;\Запрос_&lt;name without its extension&gt;" and writes
    /// the parameters beside it as an .xml with the same base name. Cancelling the dialog, or
    /// closing it without a path, does nothing.
    /// </summary>
    public void SaveToFolder(RequestParams reqParams)
    {
      using (var folderDialog = new FolderBrowserDialog {ShowNewFolderButton = true})
      {
        string folderPath = Utils.GetArchiveFolderPath();
        if (!string.IsNullOrEmpty(folderPath))
        {
          folderDialog.SelectedPath = folderPath;
        }
        if (folderDialog.ShowDialog() != DialogResult.OK) return;
        if (string.IsNullOrEmpty(folderDialog.SelectedPath)) return;
        // The chosen folder is stored before the copy, so it is remembered even if the copy then
        // fails.
        Utils.SaveArchiveFolderPath(folderDialog.SelectedPath);
        var file = new FileInfo(reqParams.ArhivePath);
        // For the chosen folder D:\Out and the archive a.zip, the target folder is
        // D:\Out\Запрос_a, the copy is D:\Out\Запрос_a\a.zip and the parameters go to
        // D:\Out\Запрос_a\a.xml.
        string targetPath = string.Format("{0}\\Запрос_{1}",
                                          folderDialog.SelectedPath,
                                          Path.GetFileNameWithoutExtension(file.Name));
        Directory.CreateDirectory(targetPath);
        string targetFile = string.Format("{0}\\{1}", targetPath, file.Name);
        // Overwrites an earlier saved copy with the same name.
        File.Copy(reqParams.ArhivePath, targetFile, true);

        // ArhivePath is switched to the saved copy before the parameters are written.
        reqParams.ArhivePath = targetFile;
        // Only the extension changes, so a folder whose name contains ".zip" stays as it is.
        string xmlFileName = Path.ChangeExtension(targetFile, ".xml");
        reqParams.SaveParamsToFile(xmlFileName, _docDir);
      }
    }

    /// <summary>
    /// True only when Region, RequestType and Okato each hold at least one non-whitespace
    /// character; a null p throws.
    /// </summary>
    public static bool ValidateParams(RequestParams p)
    {
      return !(string.IsNullOrEmpty(p.Region) || string.IsNullOrWhiteSpace(p.Region)
        || string.IsNullOrEmpty(p.RequestType) || string.IsNullOrWhiteSpace(p.RequestType)
        || string.IsNullOrEmpty(p.Okato) || string.IsNullOrWhiteSpace(p.Okato));
    }
  }
}
