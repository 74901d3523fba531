using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Resources;
using log4net;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// The shared source of branded texts and images. They come from the resources of the branding
    /// assembly (branding.dll) set through set_assembly: a resource set named after the root (such
    /// as "BrandingText") holds each value under its name. Without a branding assembly, or for a
    /// name it lacks, every lookup answers the caller's default.
    /// </summary>
    public class Brander
    {
        private const string TextRoot = "BrandingText";

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(Brander));
        private static readonly Brander s_instance = new Brander();

        private Assembly m_assembly;

        private Brander()
        {
        }

        public static Brander getInstance()
        {
            return s_instance;
        }

        public static string GetBrandCompanyName()
        {
            return s_instance.getBrandedText(TextRoot, "CompanyName", "TELLERA");
        }

        public static string GetBrandProductName()
        {
            return s_instance.getBrandedText(TextRoot, "ProductName", "TELLERA");
        }

        public static string GetBrandFullProductName()
        {
            return s_instance.getBrandedText(TextRoot, "FullProductName", GetBrandCompanyName() + " " + GetBrandProductName());
        }

        public static string GetBrandCopyrightAnsi()
        {
            return s_instance.getBrandedText(TextRoot, "CopyrightAnsi", "Copyright (c) " + GetBrandCompanyName());
        }

        /// <summary>
        /// True once a branding assembly has been loaded.
        /// </summary>
        public bool IsValid
        {
            get { return m_assembly != null; }
        }

        /// <summary>
        /// Loads the branding assembly from a file; a file that cannot be loaded leaves the brander
        /// as it was.
        /// </summary>
        public void set_assembly(string path)
        {
            try
            {
                m_assembly = Assembly.Load(System.IO.File.ReadAllBytes(path));
            }
            catch (Exception ex)
            {
                s_logger.Error("Could not load the branding assembly " + path, ex);
            }
        }

        public string getBrandedText(string root, string name, string defaultValue)
        {
            return getBrandedObject(root, name, defaultValue);
        }

        public Image getBrandedImage(string root, string name, Image defaultValue)
        {
            return getBrandedObject(root, name, defaultValue);
        }

        public T getBrandedObject<T>(string root, string name, T defaultValue)
        {
            if (m_assembly == null)
            {
                return defaultValue;
            }
            foreach (string resource in m_assembly.GetManifestResourceNames())
            {
                if (resource == root + ".resources" || resource.EndsWith("." + root + ".resources"))
                {
                    using (var reader = new ResourceReader(m_assembly.GetManifestResourceStream(resource)))
                    {
                        foreach (DictionaryEntry entry in reader)
                        {
                            if ((string)entry.Key == name && entry.Value is T)
                            {
                                return (T)entry.Value;
                            }
                        }
                    }
                }
            }
            return defaultValue;
        }
    }
}
