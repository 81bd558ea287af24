/*
 * Holds one node of a parsed instruction tree: its element name, the fill entries read from its
 * attributes, its optional block parameters and its child nodes. Build turns the attributes of a
 * single element into this data, and the caller attaches children with AddChild as it walks the
 * nested elements. The lists and the parameter dictionary stay null until their first item is
 * added, so the getters can return null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Support
{
  internal class NodeInfo
  {
    public string Name { get; private set; }
    public bool IsChildLevel { get; private set; }
    public string ExportName { get; private set; }


    private Dictionary<string, string> FillParams;

    /// <summary>
    /// Replaces any earlier dictionary, including entries added by AddParam, with the given
    /// instance.
    /// </summary>
    public void SetFillParams(Dictionary<string, string> fillParams)
    {
      FillParams = fillParams;
    }

    /// <summary>
    /// Throws ArgumentException if paramName is already present.
    /// </summary>
    public void AddParam(string paramName, string paramValue)
    {
      if (FillParams == null) FillParams = new Dictionary<string, string>();
      FillParams.Add(paramName, paramValue);
    }

    public string GetParamValue(string paramName)
    {
      return (FillParams == null || !FillParams.ContainsKey(paramName)) ? null : FillParams[paramName];
    }

    // Заполняемые пары параметров - атрибутов
    private List<FillInfo> m_fillInfo;
    public List<FillInfo> GetFillInfo()
    {
      return m_fillInfo;
    }
    
    // Вложенные узлы
    private List<NodeInfo> m_childs;
    public List<NodeInfo> Childs()
    {
      return m_childs;
    }

    // Поиск вложенного узла по первому совпадению имени
    public NodeInfo FindChild(string keyValue)
    {
      if (m_childs != null)
      {
        foreach (NodeInfo node in m_childs)
        {
          // The name match ignores case; when names repeat, the first matching child wins.
          if (Helper.EqualNames(node.Name, keyValue)) return node;
        }
      }
      return null;
    }

    public void AddChild(NodeInfo child)
    {
      if (m_childs == null) m_childs = new List<NodeInfo>();
      m_childs.Add(child);
    }

    //========================================== Сборка объекта
    public static NodeInfo Build(XElement elem)
    {
      // Unknown attributes are ignored, and level_child sets the flag whatever its value is.
      NodeInfo resInfo = new NodeInfo() { Name = elem.Name.LocalName, IsChildLevel = false };
      foreach (XAttribute attr in elem.Attributes())
      {
        switch (attr.Name.LocalName)
        {
          case "attr":
            resInfo.ParseFillInfo(FillInfo.EParamType.AttrType, attr.Value); break;
          case "elem":
            resInfo.ParseFillInfo(FillInfo.EParamType.ElemType, attr.Value); break;
          case "elem_attr":
            resInfo.ParseFillInfo(FillInfo.EParamType.ElemAttrType, attr.Value); break;
          case "elem_elem":
            resInfo.ParseFillInfo(FillInfo.EParamType.ElemElemType, attr.Value); break;
          case "level_child":
            resInfo.IsChildLevel = true; break;
          case "name":
            resInfo.ExportName = attr.Value; break;
        }
      }
      return resInfo;
    }
    
    // Заполняет информацию для записи
    private void ParseFillInfo(FillInfo.EParamType paramType, string attValue)
    {
      // Each comma-separated item becomes one entry. For "a:B, c" the entries are name a with user
      // name b, and name c with user name c. Empty items, and items with two or more colons, are
      // dropped.
      string[] varVal = attValue.Split(',');
      foreach (string varVal2 in varVal)
      {
        AddFillInfo(FillInfo.Build(paramType, varVal2.Trim()));
      }
    }

    private void AddFillInfo(FillInfo fi)
    {
      if (fi == null) return;
      if (m_fillInfo == null)
        m_fillInfo = new List<FillInfo>();
      m_fillInfo.Add(fi);
    }
    //==========================================
  }
}
