namespace TELLERA.Components.Utils
{
    using System;
    using System.Xml;
    using log4net;

    /// <summary>
    /// Helper class for xml operations
    /// </summary>
    public sealed class XmlUtils
    {
        /// <summary>
        /// the  s_logger
        /// </summary>
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(XmlUtils));

        /// <summary>
        /// get the value for a given Xpath from the xml document passed
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns> returns the string value</returns>
        public static string GetXPathValue(XmlDocument doc, string xpath)
        {
            // Returned unchanged when the XPath matches nothing, so a missing node and an empty
            // value look the same to the caller.
            string xpathValue = string.Empty;
            try
            {
                // A document with no root element gives a null root, so the next line throws; the
                // catch logs and rethrows it.
                XmlNode root = doc.DocumentElement;
                XmlNode valueNode = root.SelectSingleNode(xpath);
                if (valueNode != null && valueNode.LastChild != null)
                {
                    // Only the last child's text is read, so for <v>a<b>c</b></v> the result is
                    // "c". A matched node with no children leaves the value empty.
                    xpathValue = valueNode.LastChild.InnerText;
                }
            }
            catch (Exception ex)
            {
                s_logger.Error("Exception occurred in Load.GetXPathValue.", ex);
                throw;
            }

            return xpathValue;
        }
        
        /// <summary>
        /// load given xml file into xml document object
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns> xml document</returns>
        public static XmlDocument LoadXml(string file)
        {
            XmlDocument doc = null;
            try
            {
                doc = new XmlDocument();
                // With a null resolver, Load does not fetch external DTDs or entities that the
                // file refers to.
                doc.XmlResolver = null;
                doc.Load(file);
            }
            catch (Exception ex)
            {
                s_logger.Error("Exception occurred in Load.LoadXml.", ex);
                throw;
            }

            return doc;
        }
    }
}
