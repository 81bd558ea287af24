/*
 * Reads an XML stream into a list of dictionaries, one per top-level value element, keyed by
 * element name. _structure is the path of element names still to enter, and _state is the stack of
 * entered elements. Once the whole path is entered, value elements record their value attribute or
 * text into the last dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Support
{
  internal class XmlReader
  {
    #region Readonly fields

    private readonly List<string> _structure;

    private readonly List<string> _valueNodes;

    #endregion Readonly fields

    #region Fields

    private readonly Stack<string> _state = new Stack<string>();

    private readonly List<Dictionary<string, string>> _nodes = new List<Dictionary<string, string>>();
    #endregion Fields

    #region Constructors

    public XmlReader(List<string> structure, List<string> valueNodes)
    {
      _structure = structure;
      _valueNodes = valueNodes;
      // Gives values a target before any value element has closed; empty dictionaries, such as the
      // one opened after the last record, are removed at the end of Read.
      _nodes.Add(new Dictionary<string, string>());
    }

    #endregion Constructors

    #region Public methods

    public List<Dictionary<string, string>> Read(Stream fileStream)
    {
      var reader = new XmlTextReader(fileStream);
      reader.XmlResolver = null;

      while (reader.Read())
      {
        switch (reader.NodeType)
        {
          case XmlNodeType.Element:
            if (ElementReaded(reader.Name))
            {
              string value = reader.GetAttribute("value");
              if (!string.IsNullOrEmpty(value))
              {
                TextReaded(value);
              }
            }
            // A self-closing element has no end tag, so it is closed here.
            if (reader.IsEmptyElement && _state.Count > 0)
            {
              EndOfElement(reader.Name);
            }
            break;

          case XmlNodeType.EndElement:
            EndOfElement(reader.Name);
            break;

          case XmlNodeType.Text:
            TextReaded(reader.Value);
            break;
        }
      }

      for (int i = 0; i < _nodes.Count; )
      {
        if (_nodes[i].Count == 0)
        {
          _nodes.RemoveAt(i);
        }
        else
        {
          i++;
        }
      }

      return _nodes;
    }
    #endregion Public methods

    #region Private methods

    private bool ElementReaded(string name)
    {
      if (_structure.Count > 0 && name == _structure[0])
      {
        _state.Push(name);
        _structure.RemoveAt(0);
        // Path elements must appear in order and carry no value; an element that is neither the
        // next path step nor a value node is ignored.
        return false;
      }

      if (_valueNodes.Contains(name) && _structure.Count == 0)
      {
        _state.Push(name);
        return true;
      }

      return false;
    }

    private void EndOfElement(string name)
    {
      if (_state.Peek() == name)
      {
        _state.Pop();

        if (_valueNodes.Contains(name))
        {
          // A new record starts only when a top-level value element closes. Closing
          // xs:documentation inside xs:enumeration finds a value node beneath it and keeps filling
          // the same dictionary.
          if (_state.Count != 0 && !_valueNodes.Contains(_state.Peek()))
          {
            _nodes.Add(new Dictionary<string, string>());
          }
        } else
        {
          // Putting a closed path element back lets a later sibling with the same name be read the
          // same way.
          _structure.Insert(0, name);
        }
      }
    }

    private void TextReaded(string value)
    {
      if (_valueNodes.Contains(_state.Peek()))
      {
        // Dictionary.Add throws if the same value element appears twice within one record.
        _nodes.Last().Add(_state.Peek(), value);
      }
    }
    #endregion Private methods
  }
}
