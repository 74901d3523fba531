/*
 * Stores settings-property values as XML, under a ConfigRoot element and then an element named
 * after the executing assembly, with one child element per property holding the serialized value
 * as text. Both reading and writing fetch an application document and a user document, then route
 * each property to one of them according to whether it carries UserScopedSettingAttribute. The
 * user document is codesigning_config.xml in the roaming application-data folder. When that file
 * is absent, an empty ConfigRoot/assembly skeleton is built in memory, and SetPropertyValues
 * writes only the user document back to that path.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;

namespace TELLERA.Components.Config
{
    public class TelleraSettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        /// <summary>
        /// The assembly's simple name doubles as the XML element name under ConfigRoot, so renaming
        /// the assembly points reads and writes at a different element.
        /// </summary>
        public override string ApplicationName
        {
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
            set { throw new NotImplementedException(); }
        }
        private XmlDocument GetAppConfigDocumentFromDisk()
        {
            throw new NotImplementedException("The original application had a default setting for this, it needs to be updated");
        }
        /// <summary>
        /// Each returned value starts with IsDirty false and carries the stored text, or null when
        /// the document has no element for the property.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var returnCollection = new SettingsPropertyValueCollection();
            var appConfig = GetAppConfigDocumentFromDisk();
            var userConfig = GetUserConfigDocumentFromDisk();
            foreach (SettingsProperty prop in collection)
            {
                var propValue = new SettingsPropertyValue(prop);
                propValue.IsDirty = false;
                propValue.SerializedValue = this.GetValue(prop, appConfig, userConfig);
                returnCollection.Add(propValue);
            }
            return returnCollection;
        }
        private string GetValue(SettingsProperty prop, XmlDocument applicationConfig, XmlDocument userConfig)
        {
            XmlDocument configDocument;
            if (this.IsUserScoped(prop))
                configDocument = userConfig;
            else
                configDocument = applicationConfig;
            // Bare names in SelectSingleNode match direct children only, so ConfigRoot must be the
            // document element and the assembly element must sit directly under it. If either is
            // missing, the next call throws NullReferenceException, whereas a missing property
            // element just yields null.
            var configRootNode = configDocument.SelectSingleNode("ConfigRoot");
            var applicationNode = configRootNode.SelectSingleNode(ApplicationName);
            var keyNode = (XmlElement)applicationNode.SelectSingleNode(prop.Name);
            if (keyNode == null)
                return null;
            return keyNode.InnerText;
        }
        private const string configFileName = "codesigning_config.xml";
        private XmlDocument GetUserConfigDocumentFromDisk()
        {
            var userConfig = new XmlDocument();
            // With no resolver, Load does not fetch external resources that the file references.
            userConfig.XmlResolver = null;
            // For example, this gives a path ending in Roaming\codesigning_config.xml on a typical
            // Windows profile.
            var userConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + configFileName;
            if (File.Exists(userConfigPath))
            {
                userConfig.Load(userConfigPath);
                return userConfig;
            }
            // The skeleton lets GetValue reach the assembly element and return null for every key,
            // and lets SetValue append new keys.
            var root = userConfig.CreateElement("ConfigRoot");
            userConfig.AppendChild(root);
            var application = userConfig.CreateElement(this.ApplicationName);
            root.AppendChild(application);
            return userConfig;
        }
        public override void Initialize(string name, NameValueCollection config)
        {
            // The name passed in is ignored, so the provider always registers under the assembly
            // name.
            base.Initialize(ApplicationName, config);
        }
        private bool IsUserScoped(SettingsProperty prop)
        {
            // Only UserScopedSettingAttribute selects the user document; any other attribute, or
            // none, selects the application document. An attribute value that is not an Attribute
            // fails the cast.
            foreach (System.Collections.DictionaryEntry entry in prop.Attributes)
            {
                var attribute = (Attribute)entry.Value;
                if (attribute is UserScopedSettingAttribute)
                {
                    return true;
                }
            }
            return false;
        }
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            var appconfig = GetAppConfigDocumentFromDisk();
            var userconfig = GetUserConfigDocumentFromDisk();
            foreach (SettingsPropertyValue propVal in collection)
            {
                SetValue(propVal, appconfig, userconfig);
            }
            // Saving overwrites the whole file, and changes applied to the application document
            // are not written here.
            userconfig.Save(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + configFileName);
        }
        private void SetValue(SettingsPropertyValue propertyValue, XmlDocument applicationConfig, XmlDocument userConfig)
        {
            // An element already on disk therefore keeps its earlier text.
            if (propertyValue.UsingDefaultValue)
                return;  // do not write if user hasn't changed the value.
            var configDocument = this.IsUserScoped(propertyValue.Property) ? userConfig : applicationConfig;
            var configRootNode = configDocument.SelectSingleNode("ConfigRoot");
            // Unlike GetValue, a missing ConfigRoot or assembly element makes this quietly write
            // nothing.
            if (configRootNode != null)
            {
                var applicationNode = configRootNode.SelectSingleNode(ApplicationName);
                if (applicationNode == null) return;
                XmlElement keyNode = (XmlElement)applicationNode.SelectSingleNode(propertyValue.Name);
                if (keyNode == null)
                {
                    // The property name becomes an element name, so it must be a valid XML name or
                    // CreateElement throws.
                    keyNode = configDocument.CreateElement(propertyValue.Name);
                    applicationNode.AppendChild(keyNode);
                }
                // A SerializedValue that is not a string, such as a byte array, fails this cast.
                keyNode.InnerText = (string)propertyValue.SerializedValue;
            }
        }
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
        {
            throw new NotImplementedException();
        }
        public void Reset(SettingsContext context)
        {
            throw new NotImplementedException();
        }
        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
            throw new NotImplementedException();
        }
    }
}
