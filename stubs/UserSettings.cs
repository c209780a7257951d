/*
 * Stand-in for the product's user settings assembly (Zentevik.GALNENIA.SpeechExec.Common.IDs,
 * .Constants, .SystemSettings.SettingItems and .UserSettings), which can't be had. A settings file
 * is <Settings><Setting ID="...">value</Setting>...</Settings>; a setting missing from the file takes
 * its SettingID's default. Only the members that SEESRServerCommon calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Zentevik.GALNENIA.SpeechExec.Common.IDs;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.SettingItems;
using Zentevik.GALNENIA.SpeechExec.Common.Utility;

namespace Zentevik.GALNENIA.SpeechExec.Common.IDs
{
	public class SettingID
	{
		public SettingID(string id, Type itemType, string defaultValue)
		{
			ID = id;
			ItemType = itemType;
			DefaultValue = defaultValue;
		}

		public string ID { get; private set; }
		internal Type ItemType { get; private set; }
		internal string DefaultValue { get; private set; }
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Common.Constants
{
	public static class SettingIDs
	{
		public static readonly SettingID SR_Master_AllowSpeechKit = new SettingID(nameof(SR_Master_AllowSpeechKit), typeof(BoolSettingItem), "false");
		public static readonly SettingID SR_SpeechKit_SRServerQueuedDictationsPath = new SettingID(nameof(SR_SpeechKit_SRServerQueuedDictationsPath), typeof(StringSettingItem), "");
		public static readonly SettingID SR_SpeechKit_SRServerWatchFirstLevelSubfolders = new SettingID(nameof(SR_SpeechKit_SRServerWatchFirstLevelSubfolders), typeof(BoolSettingItem), "false");
		public static readonly SettingID SR_SpeechKit_SRServerWatchedSubfolderLevels = new SettingID(nameof(SR_SpeechKit_SRServerWatchedSubfolderLevels), typeof(IntSettingItem), "-1");
		public static readonly SettingID SR_QueueForEnterpriseWatchFirstLevelSubfolders = new SettingID(nameof(SR_QueueForEnterpriseWatchFirstLevelSubfolders), typeof(BoolSettingItem), "false");
		public static readonly SettingID SR_QueueForEnterpriseWatchedSubfolderLevels = new SettingID(nameof(SR_QueueForEnterpriseWatchedSubfolderLevels), typeof(IntSettingItem), "-1");
		public static readonly SettingID Enterprise_LicenseServerName = new SettingID(nameof(Enterprise_LicenseServerName), typeof(StringSettingItem), "");
		public static readonly SettingID Enterprise_LicenseServerPort = new SettingID(nameof(Enterprise_LicenseServerPort), typeof(IntSettingItem), "0");
		public static readonly SettingID Rules_AuthorProfiles = new SettingID(nameof(Rules_AuthorProfiles), typeof(StringSettingItem), "");
		public static readonly SettingID Encr_MasterPassword = new SettingID(nameof(Encr_MasterPassword), typeof(StringSettingItem), "");
		public static readonly SettingID WL_EMailProfiles = new SettingID(nameof(WL_EMailProfiles), typeof(StringSettingItem), "");
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.SettingItems
{
	public abstract class SettingItemBase
	{
		internal SettingID SettingID { get; set; }
		internal string InnerValue { get; set; }
	}

	public class BoolSettingItem : SettingItemBase
	{
		public bool BoolValue => bool.Parse(InnerValue);
	}

	public class IntSettingItem : SettingItemBase
	{
		public int IntValue
		{
			get { return int.Parse(InnerValue, CultureInfo.InvariantCulture); }
			set { InnerValue = NumberHelper.intToInnerString(value); }
		}
	}

	public class FloatSettingItem : SettingItemBase
	{
	}

	public class StringSettingItem : SettingItemBase
	{
		public string Value => InnerValue;
	}

	public class AudioSettingItem : SettingItemBase
	{
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Common.UserSettings
{
	public class UserSettings
	{
		private Dictionary<string, string> m_values = new Dictionary<string, string>();

		/// <summary>
		/// The stand-in reads only the file that initFromFile names; none of the options change that.
		/// </summary>
		public UserSettings(bool readOnly, enWorklistUserRoleEnum userRole, bool loadGroupSettings, bool watchFile, string groupName)
		{
		}

		public void initFromFile(string fileName)
		{
			m_values = SettingsFile.Read(fileName);
		}

		public SettingItemBase getItem(SettingID settingID)
		{
			var item = (SettingItemBase)Activator.CreateInstance(settingID.ItemType);
			item.SettingID = settingID;
			string value;
			item.InnerValue = m_values.TryGetValue(settingID.ID, out value) ? value : settingID.DefaultValue;
			return item;
		}

		public void setItem(SettingItemBase item)
		{
			setItem(item.SettingID, item.InnerValue);
		}

		public void setItem(SettingID settingID, string innerValue)
		{
			m_values[settingID.ID] = innerValue;
		}
	}

	internal static class SettingsFile
	{
		internal static Dictionary<string, string> Read(string fileName)
		{
			return XDocument.Load(fileName).Root.Elements("Setting")
				.ToDictionary(setting => (string)setting.Attribute("ID"), setting => setting.Value);
		}
	}
}
