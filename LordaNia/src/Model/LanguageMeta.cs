/*
 * Describes one language file: culture, translator, version, owning assembly and date, plus a file
 * path excluded from XML serialization. The culture is held as a CultureInfo built from
 * LanguageName, and the display, English and native names, the string form and the hash code all
 * derive from it. Equality needs matching assembly names and equal culture hashes.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using ComponentModel = System.ComponentModel;

namespace LordaNia.Model
{
    [Serializable]
    public class LanguageMeta
    {
		private CultureInfo _cultureInfo = null;

        public string LanguageName
        {
            get { return _cultureInfo == null ? null : _cultureInfo.Name; }
            // Blank names throw ArgumentNullException and unknown cultures make the CultureInfo
            // constructor throw; the getter returns the culture's canonical Name.
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException("LanguageName");
                }
                _cultureInfo = new CultureInfo(value);
            }
        }

        [XmlIgnore]
        public string DisplayName
        {
            get { return _cultureInfo == null ? null : _cultureInfo.DisplayName; }
        }

        [XmlIgnore]
        public string EnglishName
        {
            get { return _cultureInfo == null ? null : _cultureInfo.EnglishName; }
        }

        [XmlIgnore]
        public string NativeName
        {
            get { return _cultureInfo == null ? null : _cultureInfo.NativeName; }
        }

		public string Translator
		{
			get;
			set;
		}

		public float Version
		{ 
			get;
			set;
		}

        public string AssemblyName { get; set; }

        public DateTime? DateOfTranslation
		{
			get;
			set;
		}

		[XmlIgnore]
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		public string FilePath
		{
			get;
			set;
		}

        [XmlIgnore]
        public string FileName
        {
            get { return FilePath == null ? null : System.IO.Path.GetFileName(FilePath); }
        }

		[XmlIgnore]
		public CultureInfo CultureInfo
		{
			get { return _cultureInfo; }
		}

		public LanguageMeta()
		{

		}

		public override string ToString()
		{
			if (_cultureInfo == null) {
				return base.ToString();
			}
			if (!string.IsNullOrWhiteSpace (_cultureInfo.NativeName)) {
				return _cultureInfo.NativeName;
			}
			if (!string.IsNullOrWhiteSpace(_cultureInfo.DisplayName)) {
				return _cultureInfo.DisplayName;
			}
			return _cultureInfo.ToString();
		}

		/// <summary>
		/// Metas without a culture all hash to 0, so they compare equal when their assembly names
		/// match.
		/// </summary>
		public override int GetHashCode()
		{
			if (_cultureInfo != null)
			{
				return _cultureInfo.GetHashCode();
			}
			return 0;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			LanguageMeta compareMeta = obj as LanguageMeta;
			if (compareMeta == null)
			{
				return false;
			}
			// Two empty assembly names match; otherwise an ordinal string comparison decides, and
			// the final hash check means Translator, Version and FilePath never affect equality.
			if (string.IsNullOrEmpty(AssemblyName) && !string.IsNullOrEmpty(compareMeta.AssemblyName)) {
				return false;
			}
			if (!string.IsNullOrEmpty(AssemblyName) && !AssemblyName.Equals(compareMeta.AssemblyName)) {
				return false;
			}
			
			return obj.GetHashCode () == GetHashCode();
		}
	}
}
