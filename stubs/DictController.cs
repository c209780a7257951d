/*
 * Stand-in for the product's dictation property assembly (Zentevik.GALNENIA.SpeechExec
 * .DictController), which can't be had. It loads DictPropConfig.xml:
 * <DictPropConfig><DictationProperty ID="..."/>...</DictPropConfig>.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Zentevik.GALNENIA.SpeechExec.DictController
{
	public interface IDictationPropertyInformation
	{
		DictationPropertyIdentifier PropertyIdentifier { get; }
	}

	public interface IDictationPropertyConfiguration
	{
		void GetDictationPropertyInformationForAll(ref IDictationPropertyInformation[] dictPropInfos);
	}

	public class DictationPropertyIdentifier
	{
		private readonly string m_id;

		internal DictationPropertyIdentifier(string id)
		{
			m_id = id;
		}

		public bool compare(string id, bool ignoreCase)
		{
			return string.Compare(m_id, id, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
		}
	}

	public class DictationPropertyControl : IDictationPropertyConfiguration
	{
		private IDictationPropertyInformation[] m_dictPropInfos;

		public void Initialize(string dictPropConfigFile)
		{
			m_dictPropInfos = XDocument.Load(dictPropConfigFile).Root.Elements("DictationProperty")
				.Select(property => new DictationPropertyInformation(new DictationPropertyIdentifier((string)property.Attribute("ID"))))
				.ToArray<IDictationPropertyInformation>();
		}

		public void GetDictationPropertyConfiguration(ref IDictationPropertyConfiguration dictPropConfig)
		{
			dictPropConfig = this;
		}

		public void GetDictationPropertyInformationForAll(ref IDictationPropertyInformation[] dictPropInfos)
		{
			dictPropInfos = m_dictPropInfos;
		}

		private class DictationPropertyInformation : IDictationPropertyInformation
		{
			public DictationPropertyInformation(DictationPropertyIdentifier propertyIdentifier)
			{
				PropertyIdentifier = propertyIdentifier;
			}

			public DictationPropertyIdentifier PropertyIdentifier { get; private set; }
		}
	}
}
