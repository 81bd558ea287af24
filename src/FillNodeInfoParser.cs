using System.Collections.Generic;
using System.Xml.Linq;

namespace Support
{
  /// <summary>
  /// Collects form-fill values from elements that NodeParser recognises; values found here take
  /// precedence over the document-wide lookup in GetParamValue.
  /// </summary>
  internal class FillNodeInfoParser
  {
    #region Fields

    private string BlockName;

    private NodeInfoParser NodeParser;

    private Dictionary<string, string> FillParams;

    #endregion Fields

    #region Constructors

    public FillNodeInfoParser(NodeInfoParser nodeInfoParser)
    {
      NodeParser = nodeInfoParser;
      FillParams = new Dictionary<string, string>();
    }

    #endregion Constructors

    #region Public methods

    public bool PresentFillInfo()
    {
      return BlockName != null;
    }

    public string GetParamValue(string paramName)
    {
      // Lookup is lowercased, so keys in FillParams only match when the configured user names are
      // lowercase too.
      var name = paramName.ToLower();
      // Проверяем наличие заполнения формы и соответственно есть ли вытащиная переменная там
      if (FillParams != null && FillParams.ContainsKey(name))
      {
        return FillParams[name];
      }

      // Если информации о выборке переменной нет, значит ищем по всему документу.
      return NodeParser.GetParamValue(BlockName, name);
    }

    public void ParseElement(XElement element)
    {
      if (element.NodeType != System.Xml.XmlNodeType.Element)
      {
        return;
      }

      // FindNode may also set BlockName through the ref argument, which is what PresentFillInfo
      // later reports.
      var name = element.Name.LocalName;

      // Полчаем информацию о задаче
      var node = NodeParser.FindNode(name, ref BlockName);

      if (node == null)
      {
        return;
      }

      // Получаем информацию полезнуых данных (необходимых для заполнения параметров)
      var fillInfo = node.GetFillInfo();

      // Если по задаче нечего нет, возвращаем управление. Привет параметрам по умолчанию. :)
      if (fillInfo == null)
      {
        return;
      }

      // Информация по данным об анкете, которая может быть найдена в последующих проходах итератора.
      // Узнаем ее используя ParAttrElement опцию поиска.
      XElement anketaElement = null;
      // Пробегаем по всей полезной информации
      foreach (var bit in fillInfo)
      {
        switch (bit.ParamType)
        {
          case FillInfo.EParamType.AttrType:
            // Конкретно для ПА это означает, что анкета может быть определена ранее и если так то далее анкеты не ищем.
            anketaElement = null;
            // Простой атрибут (т. е. атрибут текущего элемента)
            // Пробегаемся по атрибутам текущего элемента
            FindInfo(bit, element);
            break;
          case FillInfo.EParamType.ElemType:
            // Конкретно для ПА это означает, что анкета может быть определена ранее и если так то далее анкеты не ищем.
            anketaElement = null;
            // Простой элемент (т. е. дочерний элемент текущего элемента без указания глубины. 
            // Глубину поиска, если она есть, нужно указвать при определении типа библиотеки)
            var child = FindChild(bit.ParamName.Split('\\'), element);
            // The same parameter found again in one document, e.g. in a repeated section, keeps
            // its first value.
            if (child != null && !FillParams.ContainsKey(bit.UserName))
            {
              FillParams.Add(bit.UserName, child.Value);
            }
            break;
          case FillInfo.EParamType.ElemAttrType:
            // Находим в дочерних элементах атрибут по его имени и если находим, то сохраняем его в список
            var searchInElement = anketaElement == null ? element : anketaElement; // Если нужно искать в анкете, то искать именно там.
            // Only the first child carrying the attribute is used; the loop stops at the first
            // match.
            foreach (var child2 in searchInElement.Elements())
            {
              if (FindInfo(bit, child2))
              {
                // Если мы ищем по элементу в следующих подходах, то это точно анкета и ищем дальше в анкете.
                if (anketaElement == null)
                {
                  // The first matching child is remembered only when nothing was remembered
                  // before, so later matches do not move the search scope.
                  anketaElement = child2;
                }
                break;
              }
            }
            break;
          case FillInfo.EParamType.ElemElemType:
            var searchInEl = anketaElement == null ? element : anketaElement;
            var child3 = FindChild(bit.ParamName.Split('\\'), searchInEl);
            if (child3 != null)
            {
              if (!FillParams.ContainsKey(bit.UserName)) FillParams.Add(bit.UserName, child3.Value);
              if (anketaElement == null)
              {
                anketaElement = child3;
              }
            }
            break;
        }
      }
    }

    public void FinishNewElement(XElement element)
    {
      NodeParser.FinishNewElement(element);
    }
    #endregion Public methods

    #region Private methods

    private XElement FindChild(string name, XElement element)
    {
      if (element == null)
      {
        return null;
      }

      foreach (XElement child in element.Elements())
      {
        if (Helper.EqualNames(name, child.Name.LocalName))
        {
          return child;
        }
      }

      return null;
    }

    /// <summary>
    /// Walks a backslash-separated path one level at a time, taking the first child whose name
    /// matches at each level; for "a\b" it returns the first b under the first a, or null if any
    /// level is missing.
    /// </summary>
    private XElement FindChild(string[] levels, XElement element)
    {
      XElement parent = element;
      foreach (string levelName in levels)
      {
        XElement child = FindChild(levelName, parent);
        if (child == null)
        {
          return null;
        }
        parent = child;
      }

      return parent;
    }

    /// <summary>
    /// Stores the first attribute of the element whose name matches, unless the parameter already
    /// has a value, and reports whether one was found; child elements are not searched.
    /// </summary>
    private bool FindInfo(FillInfo fillInfo, XElement element)
    {
      foreach (XAttribute attribute in element.Attributes())
      {
        if (Helper.EqualNames(fillInfo.ParamName, attribute.Name.LocalName))
        {
          if (!FillParams.ContainsKey(fillInfo.UserName)) FillParams.Add(fillInfo.UserName, attribute.Value);
          return true;
        }
      }

      return false;
    }
    #endregion Private methods
  }
}
