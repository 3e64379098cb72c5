using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using LordaNia.Model;

namespace LordaNia.IO
{
    /// <summary>
    /// Writes a .lang file: a XAML ResourceDictionary holding the LanguageMeta (key
    /// "AssemblyName.LanguageMeta") and one string per key, as LordaNia and XamlReader read it back.
    /// </summary>
    public static class LanguageFileWriter
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Sys = "clr-namespace:System;assembly=mscorlib";
        private const string Meta = "clr-namespace:LordaNia.Model;assembly=LordaNia";

        /// <summary>
        /// Writes the file at meta.FilePath and returns that path.
        /// </summary>
        public static string Save(LanguageMeta meta, Dictionary<string, string> values)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(meta.FilePath, settings))
            {
                writer.WriteStartElement("ResourceDictionary", Presentation);
                writer.WriteAttributeString("xmlns", "x", null, Xaml);
                writer.WriteAttributeString("xmlns", "sys", null, Sys);
                writer.WriteAttributeString("xmlns", "meta", null, Meta);

                writer.WriteStartElement("LanguageMeta", Meta);
                writer.WriteAttributeString("Key", Xaml, meta.AssemblyName + ".LanguageMeta");
                writer.WriteAttributeString("LanguageName", meta.LanguageName);
                writer.WriteAttributeString("AssemblyName", meta.AssemblyName);
                if (meta.Translator != null)
                {
                    writer.WriteAttributeString("Translator", meta.Translator);
                }

                writer.WriteAttributeString("Version", meta.Version.ToString(CultureInfo.InvariantCulture));
                if (meta.DateOfTranslation.HasValue)
                {
                    writer.WriteAttributeString("DateOfTranslation", meta.DateOfTranslation.Value.ToString("s", CultureInfo.InvariantCulture));
                }

                writer.WriteEndElement();

                foreach (var pair in values)
                {
                    writer.WriteStartElement("String", Sys);
                    writer.WriteAttributeString("Key", Xaml, pair.Key);
                    writer.WriteAttributeString("xml", "space", null, "preserve");
                    writer.WriteString(pair.Value);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            return meta.FilePath;
        }
    }
}
