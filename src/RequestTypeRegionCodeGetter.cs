/*
 * Holds the types used for request options and reads the region and request type lists from schema
 * files in the system folder. RegionNode and RequestTypeNode pair a display name with a code and
 * return the name from ToString. AdditionalOptionHeader and AdditionalOptionsBody report property
 * sets through static events, so one subscriber hears about changes in every instance. GetRegions
 * and GetRequestTypes find their file and read its enumeration values and documentation through
 * XmlReader; a missing file becomes a warning and an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Support
{
  public class RegionNode
  {
    public RegionNode(string name, string code)
    {
      RegionName = name;
      RegionCode = code;
    }

    public string RegionName { 
      get; 
      private set;
    }

    public string RegionCode { 
      get; 
      private set;
    }

    public override string ToString()
    {
      return RegionName;
    }
  }

  public class RequestTypeNode
  {
    public RequestTypeNode(string name, string code)
    {
      TypeName = name;
      TypeCode = code;
    }

    public string TypeName { 
      get; 
      private set; 
    }

    public string TypeCode { 
      get; 
      private set;
    }

    public override string ToString()
    {
      return TypeName;
    }
  }

  public class AdditionalOptionHeader
  {
    public delegate void AdditionalOptionNameChanged(int id, string newName);

    /// <summary>
    /// Static, so a handler added once receives changes from every header. It is raised on each set
    /// of DispayName, even when the new name equals the old one, and never by the constructor.
    /// </summary>
    public static event AdditionalOptionNameChanged NameChanged;

    private string _displayName;

    public AdditionalOptionHeader(string displayName, int id)
    {
      _displayName = displayName;
      ID = id;
    }

    public string DispayName
    {
      get
      {
        return _displayName;
      }

      set
      {
        _displayName = value;
        if (NameChanged != null)
        {
          NameChanged(ID, _displayName);
        }       
      }
    }

    public int ID
    {
      get;
      set;
    }
  }

  public class AdditionalOptionsBody
  {
    public delegate void AdditionalOptionChanged(AdditionalOptionsBody body);

    /// <summary>
    /// Shared by all bodies. Handlers get the changed instance, since the event does not say which
    /// property changed. The constructor sets the backing fields directly, so building a body
    /// raises nothing.
    /// </summary>
    public static event AdditionalOptionChanged BodyChanged;

    private string _regionCode;

    private string _typeCode;

    private string _okato;

    private string _oktmo;

    public AdditionalOptionsBody(int id, string regionCode, string typeCode, string okato, string oktmo)
    {
      ID = id;
      _regionCode = regionCode;
      _typeCode = typeCode;
      _oktmo = oktmo;
      _okato = okato;
    }

    public string RegionCode
    {
      get
      {
        return _regionCode;
      }
      
      set
      {
        _regionCode = value;
        Send();
      }
    }

    public string TypeCode
    {
      get
      {
        return _typeCode;
      }

      set
      {
        _typeCode = value;
        Send();
      }
    }

    public string Okato
    {
      get
      {
        return _okato;
      }
      
      set
      {
        _okato = value;
        Send();
      }
    }

    public string Oktmo
    {
      get
      {
        return _oktmo;
      }
      set
      {
        _oktmo = value;
        Send();
      }
    }

    public int ID
    {
      get;
      private set;
    }

    private void Send()
    {
      if (BodyChanged != null)
      {
        BodyChanged(this);
      }
    }
  }

  public static class RequestTypeRegionCodeGetter
  {
    /// <summary>
    /// The warning is appended to rather than replaced, so successive calls can gather several
    /// messages into one string.
    /// </summary>
    public static IList<RegionNode> GetRegions(ref string warning)
    {
      string regionCodesPath = null;
      List<Dictionary<string, string>> regionCodes;
      try
      {
        regionCodesPath = Path.Combine(FileSystemRepository.GetInstance().GetSystemPath(), "RegionCode.xsd");
        if (!File.Exists(regionCodesPath))
        {
          // Errors from getting the system path are caught by the same handler, not only the
          // missing file.
          throw new FileNotFoundException("Не найден служебный файл \"RegionCode.xsd\".\nОбратитесь в службу сопровождения.");
        }
      }
      catch (Exception ex)
      {
        if (string.IsNullOrEmpty(warning))
        {
          warning = ex.Message;
        }
        else
        {
          // Messages are separated by a blank line: with warning "A" and a new message "B", the
          // result is "A", two line breaks, then "B".
          warning = warning + string.Format("{0}{0}{1}", Environment.NewLine, ex.Message);
        }
        return new List<RegionNode>();
      }

      // Errors from opening or parsing the file are not caught here and reach the caller.
      using (FileStream file = new FileStream(regionCodesPath, FileMode.Open, FileAccess.Read))
      {
        var structure = new List<string>();
        structure.Add("xs:schema");
        structure.Add("xs:simpleType");
        structure.Add("xs:restriction");
        var valueNodes = new List<string> { "xs:enumeration", "xs:documentation" };
        var xmlReader = new XmlReader(structure, valueNodes);
        regionCodes = xmlReader.Read(file);
      }

      // Each dictionary holds one enumeration: its value becomes the code and its documentation
      // the name. An entry without documentation makes the indexer throw KeyNotFoundException.
      return (from dict in regionCodes
              select new RegionNode(dict["xs:documentation"], dict["xs:enumeration"])).ToList();
    }

    public static IList<RequestTypeNode> GetRequestTypes(ref string warning)
    {
      string reqTypsPath = null;
      List<Dictionary<string, string>> requestTypes;
      try
      {
        reqTypsPath = Path.Combine(FileSystemRepository.GetInstance().GetSystemPath(), "ReqType.xsd");
        if (!File.Exists(reqTypsPath))
        {
          throw new FileNotFoundException("Не найден служебный файл \"ReqType.xsd\".\nОбратитесь в службу сопровождения.");
        }
      }
      catch (Exception ex)
      {
        if (string.IsNullOrEmpty(warning))
        {
          warning = ex.Message;
        }
        else
        {
          warning = warning + string.Format("{0}{0}{1}", Environment.NewLine, ex.Message);
        }
        return new List<RequestTypeNode>();
      }

      using (FileStream file = new FileStream(reqTypsPath, FileMode.Open, FileAccess.Read))
      {
        var structure = new List<string>();
        structure.Add("xs:schema");
        structure.Add("xs:simpleType");
        structure.Add("xs:restriction");
        var valueNodes = new List<string> { "xs:enumeration", "xs:documentation" };
        var xmlReader = new XmlReader(structure, valueNodes);
        requestTypes = xmlReader.Read(file);
      }

      return (from dict in requestTypes
              select new RequestTypeNode(dict["xs:documentation"], dict["xs:enumeration"])).ToList();
    }
  }
}
