using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Text;

namespace Support
{
  internal class NodeInfoParser
  {
    // разобранная структура файла инструкций. Ключ - название блока
    protected Dictionary<string, NodeInfo> m_fillInfo = new Dictionary<string, NodeInfo>();
    // текущий заполняемый NodeInfo
    private NodeInfo m_curNode;

    private string m_fillNodesPath;

    /// <summary>
    /// Reads the rules file as "[name{k:v}...]" header lines, each followed by an XML body closed
    /// by a line with the same [name].
    /// </summary>
    public void Parse(string path)
    {
      if(string.IsNullOrEmpty(path)) throw new InvalidDataException("отсутствует файл настроек Find.txt");
      m_fillNodesPath = path;
      using (FileStream stream = new FileStream(m_fillNodesPath, FileMode.Open, FileAccess.Read))
      using (StreamReader reader = new StreamReader(stream))
      {
        string line;
        while ((line = reader.ReadLine()) != null) ParseLine(line, reader);
      }
    }

    public bool IsEmpty()
    {
      return m_fillInfo.Count == 0;
    }

    // Находит имя блока, возвращает null если не найдено
    private string FindBlockName(string strLine)
    {
      int ibeg = strLine.IndexOf('[');
      if (ibeg == -1) return null;
      ++ibeg;
      int iend = strLine.IndexOf(']', ibeg);
      if(iend == -1) return null;
      --iend;
      if (iend >= ibeg) return strLine.Substring(ibeg, iend - ibeg + 1).Trim();
      return null;
    }

    // На вход поступает строка имени категории. Возвращает имя обработанной категории, заполняет 
    // словарь блочных параметров, если они есть
    private string ParseBlockParams(string inStr, ref Dictionary<string, string> blockParams)
    {
      // "[Doc{type:X}]" gives the block name "doc" and the parameter type=X; keys are lowercased
      // and must be non-empty, with a non-empty value.
      string[] parts = inStr.Split('{');
      string resStr = parts[0].Trim().ToLower();
      for (int i = 1; i < parts.Length; ++i)
      {
        int parInd = parts[i].IndexOf(':');
        if (parInd > 0)
        {
          int endparInd = parts[i].IndexOf('}', parInd + 1);
          if (endparInd >= parInd)
          {
            string nameF = parts[i].Substring(0, parInd);
            string valF = parts[i].Substring(parInd + 1, endparInd - parInd - 1);
            if (!string.IsNullOrEmpty(nameF) && !string.IsNullOrEmpty(valF))
            {
              if (blockParams == null) blockParams = new Dictionary<string, string>();
              blockParams.Add(nameF.ToLower(), valF);
            }
          }
        }
      }
      return resStr;
    }

    // Заполнение по новой строке из входного файла
    private void ParseLine(string strLine, StreamReader streamReader)
    {
      string blockName = FindBlockName(strLine);
      if (string.IsNullOrEmpty(blockName)) return;

      Dictionary<string, string> blockParams = null;
      blockName = ParseBlockParams(blockName, ref blockParams);

      // Consumes the lines up to the matching closing tag; an unclosed block returns null, so
      // BuildNodeInfo fails and the block is skipped.
      string blockData = GetBlockData(streamReader, blockName);

      NodeInfo nodeInfo = BuildNodeInfo(blockData);
      if (nodeInfo != null)
      {
        if (blockParams != null) nodeInfo.SetFillParams(blockParams);
        // A repeated block name throws from Add and stops parsing the rest of the file.
        m_fillInfo.Add(blockName, nodeInfo);
      }
    }

    private NodeInfo BuildNodeInfo(string nodeData)
    {
      try
      {
        XDocument xDoc = XDocument.Parse(nodeData);
        return BuildNodeInfo(xDoc.Root);
      }
      catch(Exception)
      {
        return null;
      }
    }
    private NodeInfo BuildNodeInfo(XElement elem)
    {
      NodeInfo resInfo = NodeInfo.Build(elem);
      foreach (XElement subElem in elem.Elements())
      {
        NodeInfo childInfo = BuildNodeInfo(subElem);
        if (childInfo != null) resInfo.AddChild(childInfo);
      }
      return resInfo;
    }

    // Читает строки файла до конца блока, возвращает прочитанный блок - его тело - сложенное в строку
    private string GetBlockData(StreamReader streamReader, string blockName)
    {
      StringBuilder sb = new StringBuilder();
      string fileLine;
      while ((fileLine = streamReader.ReadLine()) != null)
      {
        string endBlockName = FindBlockName(fileLine);
        if (!string.IsNullOrEmpty(endBlockName) && Helper.EqualNames(endBlockName, blockName)) return sb.ToString();
        sb.AppendLine(fileLine);
      }
      return null;
    }


    //============================================================= Обход объекта xml, чтобы заполнить по нему объекты NodeInfo
    // Заканчивается очередной node
    public void FinishNewElement(XElement element)
    {
      EndElement(element.Name.LocalName);
    }

    /// <summary>
    /// Only leaving the current rule node's element moves up; other end tags are ignored.
    /// </summary>
    private void EndElement(string keyValue)
    {
      if(m_curNode == null || !Helper.EqualNames(keyValue, m_curNode.Name)) return;
      
      if (m_prevNodes.Count == 0)
      {
        m_curNode = null;
      }
      else
      {
        m_curNode = m_prevNodes.Peek();
        m_prevNodes.Pop();
      }
    }

    // Ищет по имени родительского элемента - словарь, по имени и типу его дочерних элементов
    // возвращает null, при неудаче, либо информацию для заполнения. blockName - возвращает название заполняемого блока
    public NodeInfo FindNode(string keyValue, ref string blockName)
    {
      if (m_curNode != null)
      {
        // Входим в дочерний NodeInfo, если нашли его
        if (Helper.EqualNames(keyValue, m_curNode.Name)) return m_curNode;
        NodeInfo childInfo = m_curNode.FindChild(keyValue);
        if (childInfo == null) return null;
        m_prevNodes.Push(m_curNode);
        m_curNode = childInfo;
        return m_curNode;
      }

      string keyValue2 = keyValue.ToLower();
      if (m_fillInfo.ContainsKey(keyValue2))
      {
        m_curNode = m_fillInfo[keyValue2];
        blockName = keyValue2;
      }
      return null;
    }
    Stack<NodeInfo> m_prevNodes = new Stack<NodeInfo>();

    // Отдает параметр, если таковой есть в словаре NodeInfo указанного блока
    public string GetParamValue(string blockName, string paramName)
    {
      // Throws if blockName is not a parsed block.
      return m_fillInfo[blockName].GetParamValue(paramName);
    }

      //============================================================
  }
}
