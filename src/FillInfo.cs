using System;

namespace Support
{
  internal class FillInfo
  {
    public enum EParamType
    {
      AttrType,    // имя атрибута переданного узла, значение = имени параметра в NodeFillInfo.Params
      ElemType,    // имя дочернего узла, значение = имени параметра в NodeFillInfo.Params
      ElemAttrType,// имя аттрибута дочернего узла, значение = имени параметра в NodeFillInfo.Params
      ElemElemType // 1-й аргумент - имя дочернего узла - 2-й аргумент - имя его дочернего узла, уходим в этот максимальный 3-й уровень. значение = имени параметра в NodeFillInfo.Params
    }
    public string ParamName { get; private set; }
    public EParamType ParamType { get; private set; }
    // Имя записанное пользователем
    public string UserName { get; private set; }

    /// <summary>
    /// "name" uses the same text as the parameter name and the lowercased user name; "param:user"
    /// splits into both parts; more than one colon or an empty value gives null.
    /// </summary>
    public static FillInfo Build(EParamType paramType, string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      string[] pNames = value.Split(':');
      if (pNames.Length == 1)
      {
        return new FillInfo() { ParamType = paramType, ParamName = value, UserName = value.ToLower() };
      }
      if (pNames.Length == 2)
      {
        return new FillInfo() { ParamType = paramType, ParamName = pNames[0].Trim(), UserName = pNames[1].Trim().ToLower() };
      }
      return null;
    }
  }
}
