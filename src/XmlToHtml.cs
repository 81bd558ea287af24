/*
 * Converts XML documents to HTML by running an external transform tool with a stylesheet chosen
 * from a mapping file. The constructor locates the tool, finds the XSLT_HTML folder and reads
 * Convert.txt into a map from stylesheet reference to local stylesheet file. For each document,
 * Convert reads the href of its xml-stylesheet instruction, looks it up in that map and runs the
 * tool. It then splits the inputs into the output paths that were produced and the paths that
 * could not be converted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Diagnostics;

namespace Support
{
  internal class XmlToHtml
  {
    string xslToolPath;
    string xsltDir;
    Dictionary<string, string> xsltData = new Dictionary<string, string>();

    public XmlToHtml(string monitorPath)
    {
      // The tool is looked up in the parent folder of monitorPath, not inside it.
      string cadastreSettings = Path.GetDirectoryName(monitorPath);
      xslToolPath = Path.Combine(cadastreSettings, @"XmlChangeForXsltUtil.exe");
      if (!File.Exists(xslToolPath))
        throw new ArgumentException("Отсутствует служебный файл \"msxsl.exe\".\nОбратитесь в службу сопровождения.");

      string path = FileSystemRepository.GetInstance().GetSystemPath();
      xsltDir = Path.Combine(path, @"XSLT_HTML");
      if (!Directory.Exists(xsltDir))
        throw new ArgumentException("Отсутствует служебная директория \"XSLT_HTML\".\nОбратитесь в службу сопровождения.");

      string xsltData = Path.Combine(xsltDir, @"Convert.txt");
      if (!File.Exists(xsltData))
        throw new ArgumentException("Отсутствует служебный файл \"Convert.txt\".\nОбратитесь в службу сопровождения.");
      using (var stream = new FileStream(xsltData, FileMode.Open, FileAccess.Read))
      using (var reader = new StreamReader(stream))
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          // Each [key>>value] pair on a line is read: for "[a.xsl>>b.xslt]" the key is a.xsl and
          // the value is b.xslt. The key is trimmed and lower-cased, while the value is kept as
          // written. A pair with no text before >> is ignored, and a repeated key makes Add throw,
          // so the constructor fails.
          string[] brackets = line.Split(new string[] { "[" }, StringSplitOptions.None);
          foreach (string pairStr in brackets)
          {
            int ind = pairStr.IndexOf(']');
            if (ind >= 0)
            {
              string pair = pairStr.Remove(ind);
              ind = pair.IndexOf(">>");
              if (ind > 0) this.xsltData.Add(pair.Substring(0, ind).Trim().ToLower(), pair.Substring(ind + 2));
            }
          }
        }
      }
    }

    /// <summary>
    /// The key of the returned pair lists the HTML files produced; its value lists the input paths
    /// that produced none.
    /// </summary>
    public KeyValuePair<IEnumerable<string>, IEnumerable<string>> Convert(IEnumerable<string> xmlPathes)
    {
      List<string> resPathes = new List<string>();
      List<string> notConvertPathes = new List<string>();
      foreach (string path in xmlPathes)
        if (!ConvertByXslt(path, resPathes)) notConvertPathes.Add(path);
      return new KeyValuePair<IEnumerable<string>, IEnumerable<string>>(resPathes, notConvertPathes);
    }

    private bool ConvertByXslt(string path, List<string> resPathes)
    {
      try
      {
        XDocument xmlDoc = XDocument.Load(path);
        XNode ins = xmlDoc.Nodes().FirstOrDefault(node => node.NodeType == XmlNodeType.ProcessingInstruction && ((XProcessingInstruction)node).Target == "xml-stylesheet");
        if (ins == null) return false;

        // The instruction's data holds pseudo-attributes such as href, so wrapping it in an
        // element lets them be read as XML attributes.
        XDocument instructionDoc = XDocument.Parse(@"<n " + ((XProcessingInstruction)ins).Data + @" />");
        if (instructionDoc == null) return false;

        XAttribute xslPath = instructionDoc.Root.Attributes().FirstOrDefault(attr => attr.Name.LocalName == "href");
        // The lookup ignores case because both the map keys and this href are lower-cased.
        if (null == xslPath || !xsltData.Keys.Contains(xslPath.Value.ToLower())) return false;

        string xslFile = Path.Combine(xsltDir, xsltData[xslPath.Value.ToLower()]);
        if (!File.Exists(xslFile)) return false;

        // The tool is called as \Transform "input" "output" "stylesheet", with each path quoted.
        string arguments = @"\Transform ";
        arguments += @"""" + path + @""" ";
        string tmp = Path.Combine(FileSystemRepository.GetInstance().GetTempPath(), Path.GetRandomFileName());
        int ind = tmp.LastIndexOf('.');
        if (ind > 0) tmp.Remove(ind);
        tmp = tmp + ".html";
        arguments += @"""" + tmp + @""" ";
        arguments += @"""" + xslFile + @"""";

        using (Process outerProcess = new Process())
        {
          outerProcess.StartInfo.FileName = xslToolPath;
          outerProcess.StartInfo.Arguments = arguments;
          outerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
          outerProcess.Start();
          // A run is counted as a success only if the tool exits within this wait and the output
          // file exists; a tool still running then is stopped.
          int timeout = 30 * 60 * 1000;// 30 минут
          try
          {
            if (outerProcess.WaitForExit(timeout) && File.Exists(tmp))
            {
              resPathes.Add(tmp);
              return true;
            }
            if (!outerProcess.HasExited) outerProcess.Kill();
          }
          catch (Exception) { }
        }
      } 
      catch(Exception) { }
      return false;
    }
  }
}
