// Stand-in for the host CAD system's XSLT tool XmlChangeForXsltUtil.exe, which XmlToHtml runs to show
// documents as HTML: takes the arguments XmlToHtml passes, \Transform "<xml>" "<html>" "<xsl>", and does
// the transform with System.Xml.Xsl.
using System;
using System.Xml;
using System.Xml.Xsl;

namespace XmlChangeForXsltUtil
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Mono's argument parsing takes the backslash of \Transform as an escape and drops it.
            if (args.Length != 4 || !string.Equals(args[0].TrimStart('\\'), "Transform", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine(@"usage: XmlChangeForXsltUtil.exe \Transform ""<xml>"" ""<html>"" ""<xsl>""");
                return 2;
            }
            try
            {
                var transform = new XslCompiledTransform();
                transform.Load(args[3], XsltSettings.Default, new XmlUrlResolver());
                transform.Transform(args[1], args[2]);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
