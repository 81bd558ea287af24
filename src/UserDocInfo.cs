/*
 * Plain record of one stored document: its type, object definition, path, date and numeric
 * identifier.
 */
using System;

namespace Support
{
  public class UserDocInfo
  {
    public string DocumentType { get; set; }
    public string ObjectDefinition { get; set; }
    public string DocPath { get; set; }
    public DateTime? ObjDate { get; set; }
    public int IdUserDoc { get; set; }
  }
}
