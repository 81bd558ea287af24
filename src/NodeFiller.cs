/*
 * Runs a loaded XML document depth-first through a fill parser, so that values named in the parsed
 * instructions can be read back afterwards by parameter name.
 */
using System.Windows.Forms;
using System.Xml.Linq;

namespace Support
{
  internal class NodeFiller
  {
    private FillNodeInfoParser m_nodeInfoParser;

    public NodeFiller(NodeInfoParser nodeInfoParser)
    {
      m_nodeInfoParser = new FillNodeInfoParser(nodeInfoParser);
    }

    public void FillInfo(string fromPath)
    {
      XDocument xml = XDocument.Load(fromPath);
      ParseElem(xml.Root);
    }

    public bool PresentFillInfo()
    {
      return m_nodeInfoParser.PresentFillInfo();
    }

    public string GetParamValue(string paramName)
    {
      return m_nodeInfoParser.GetParamValue(paramName);
    }

    /// <summary>
    /// Each element is reported on entry, before its children, and finished after them, which lets
    /// the parser track the current nesting.
    /// </summary>
    private void ParseElem(XElement elem)
    {
      m_nodeInfoParser.ParseElement(elem);
      foreach (XElement subElem in elem.Elements())
      {
        ParseElem(subElem);
      }
      m_nodeInfoParser.FinishNewElement(elem);
    }
  }
}
