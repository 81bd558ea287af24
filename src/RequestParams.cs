/*
 * Holds the parameters of one request as public fields and stores them in a small XML file so a
 * request can be saved and reloaded later. SaveParamsToFile writes the elements that
 * LoadParamsFromFile reads back. The documents folder is also stored in the file, but it is passed
 * in and returned rather than kept as a field.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Support
{
	public class RequestParams
	{
        public string ArhivePath;
        public string Region;
        public string RequestType;
        public string Okato;
        public string Oktmo;
        /// <summary>
        /// Unlike the fields above, these two are optional: they are written only when non-empty,
        /// and they come back as null, not empty, when absent.
        /// </summary>
        public string TypeDoc = string.Empty;
        public string ObjDef = string.Empty;

        public RequestParams()
		{
            ArhivePath = "";
            Region= "";
            RequestType= "";
            Okato= "";
            Oktmo="";
		}

        public void SaveParamsToFile(string path, string sourcePath)
        {
            var parametrs = new XElement("root");
            var elem = new XElement("DocumentsDir", sourcePath);
            parametrs.Add(elem);
            elem = new XElement("ArhivePath", ArhivePath);
            parametrs.Add(elem);
            elem = new XElement("Region", Region);
            parametrs.Add(elem);
            elem = new XElement("RequestType", RequestType);
            parametrs.Add(elem);
            elem = new XElement("Okato", Okato);
            parametrs.Add(elem);
            elem = new XElement("Oktmo", Oktmo);
            parametrs.Add(elem);
            if (!string.IsNullOrEmpty(TypeDoc))
            {
                elem = new XElement("TypeDoc", TypeDoc);
                parametrs.Add(elem);
            }
            if (!string.IsNullOrEmpty(ObjDef))
            {
                elem = new XElement("ObjDef", ObjDef);
                parametrs.Add(elem);
            }
            var document = new XDocument(parametrs);
            document.Save(path);
        }

        public string LoadParamsFromFile(string path)
        {
            try
            {
                var fileText = File.ReadAllText(path);
                var document = XDocument.Parse(fileText);
                var parametrs = document.Element("root");
                // Required elements are read in order and assigned as they go. A missing one
                // throws NullReferenceException, so fields assigned before it keep their new
                // values and the rest keep their old ones.
                this.ArhivePath = parametrs.Element("ArhivePath").Value;
                this.Region = parametrs.Element("Region").Value;
                this.RequestType = parametrs.Element("RequestType").Value;
                this.Okato = parametrs.Element("Okato").Value;
                this.Oktmo = parametrs.Element("Oktmo").Value;
                var elem = parametrs.Element("TypeDoc");
                this.TypeDoc = elem != null ? elem.Value : null;
                elem = parametrs.Element("ObjDef");
                this.ObjDef = elem != null ? elem.Value : null;
                return parametrs.Element("DocumentsDir").Value;
            }
            catch (Exception exp)
            {
                // Any failure, from a missing file to bad XML, is shown to the user and ends with
                // an empty string instead of an exception.
                MessageBox.Show(exp.Message, "Ошибка при чтении отложенного XML-файла");
            }
            return string.Empty;
        }
	}
}
