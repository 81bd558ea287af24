using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Support
{
  /// <summary>
  /// Информация об некоторых особенных папках приложения
  /// </summary>
  internal static class SystemFolderInfo
  {
    /// <summary>
    /// Путь к некоторым функциональным каталогам Credo. Парсится из SystemSettings.xml
    /// </summary>
    /// <returns>файловый путь к некоторым функциональным каталогам Credo</returns>
    /// <exception cref="DirectoryNotFoundException">отсутствующий каталог, сообщение внутри описывает путь</exception>
    /// <exception cref="FileNotFoundException">отсутствующий файл, сообщение внутри описывает путь</exception>
    /// <exception cref="FormatException">неверный формат файла, сообщение внутри описывает путь</exception>
    public static string GetPath()
    {
      // Settings lookup order: SystemSettings.xml, then its config root, then ResourcesPath, then
      // CadastreSettings\Monitoring; each missing step throws with a user-facing message.
      string xmlSystemSettingsFile = GetCredoSystemXml();

      //получаем корневой узел config
      XElement xmlConfig = XDocument.Load(xmlSystemSettingsFile).Nodes().FirstOrDefault(node => node.NodeType == System.Xml.XmlNodeType.Element && ((XElement)node).Name ==  "config") as XElement;
      // Only a top-level "config" element is accepted; a differently named root fails here.
      if (xmlConfig == null) throw new FormatException(string.Format("Неверный формат файла {0} - отсутствует узел \"config\".\nОбратитесь в службу сопровождения.", (new FileInfo(xmlSystemSettingsFile)).Name));

      //получаем информацию о папке с ресурсами - относительно неё задаём все остальные папки
      XElement xmlCacheDir = xmlConfig.Nodes().FirstOrDefault(node => node.NodeType == System.Xml.XmlNodeType.Element && ((XElement)node).Name == "ResourcesPath") as XElement;
      if (xmlCacheDir == null) throw new FormatException(string.Format("Неверный формат файла {0} - отсутствует узел \"ResourcesPath\".\nОбратитесь в службу сопровождения.", (new FileInfo(xmlSystemSettingsFile)).Name));

      //проверяем существование основной папки с ресурсами
      string systemPath = xmlCacheDir.Value;
      if (!Directory.Exists(systemPath)) throw new DirectoryNotFoundException("Не найдена служебная директория \"ResourcesPath\".\nОбратитесь в службу сопровождения.");

      //проверяем существование папки с настройками
      string monitoringPath = Path.Combine(Path.Combine(systemPath, "CadastreSettings"), "Monitoring").Replace('/', '\\');
      if (!Directory.Exists(monitoringPath)) throw new DirectoryNotFoundException("Не найдена служебная директория \"Monitoring\".\nОбратитесь в службу сопровождения.");

      return monitoringPath;
    }

    /// <summary>
    /// получить путь к файлу SystemSettings.xml
    /// </summary>
    /// <returns>полный файловый путь к файлу SystemSettings.xml</returns>
    /// <exception cref="FileNotFoundException">отсутствует файл SystemSettings.xml</exception>
    /// <exception cref="DirectoryNotFoundException">отсутствует служебный каталог Credo</exception>
    private static string GetCredoSystemXml()
    {
      // The folder is fixed under the user's local application data.
      string credoFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Credo-Dialogue\CredoIII_2013");
      if (!Directory.Exists(credoFolder)) throw new DirectoryNotFoundException("Не найдена служебная директория \"Credo-Dialogue\".\nОбратитесь в службу сопровождения.");
      string xmlSystemSettingsFile = Path.Combine(credoFolder, @"SystemSettings.xml");
      if (!File.Exists(xmlSystemSettingsFile)) throw new FileNotFoundException("Не найден служебный файл \"SystemSettings.xml\".\nОбратитесь в службу сопровождения.");
      return xmlSystemSettingsFile;
    }
  }
}
