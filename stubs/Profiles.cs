/*
 * Stand-in for the product's profile assemblies (SpExec.Common.Profiles and .Delivery), which can't
 * be had. A profile list is base64 of UTF-8 <Profiles><AuthorProfile Name="..." Password="..."/>
 * <SMTPProfile Name="..." SpecialSettingString="..."/></Profiles>: each element's name is the
 * profile's class, its attributes the profile's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SpExec.Common.Profiles
{
	public abstract class ProfileBase
	{
		public string Name { get; set; }
	}

	public class AuthorProfile : ProfileBase
	{
		public string Password { get; set; }
	}

	public class ProfileCollection
	{
		private readonly List<ProfileBase> m_profiles;

		internal ProfileCollection(IEnumerable<ProfileBase> profiles)
		{
			m_profiles = profiles.ToList();
		}

		/// <summary>
		/// The profile of that name, or null when there is none.
		/// </summary>
		public ProfileBase this[string name] => m_profiles.FirstOrDefault(profile => profile.Name == name);

		public bool Exists(string name)
		{
			return this[name] != null;
		}
	}

	public static class XMLProfileListHelper
	{
		public static ProfileCollection fromBase64(string base64ProfileList)
		{
			var profileList = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64ProfileList)));
			return new ProfileCollection(profileList.Elements().Select(CreateProfile));
		}

		private static ProfileBase CreateProfile(XElement element)
		{
			var profileType = typeof(ProfileBase).Assembly.GetTypes()
				.Single(type => type.Name == element.Name.LocalName && typeof(ProfileBase).IsAssignableFrom(type));
			var profile = (ProfileBase)Activator.CreateInstance(profileType);
			foreach (var attribute in element.Attributes())
			{
				profileType.GetProperty(attribute.Name.LocalName).SetValue(profile, attribute.Value);
			}
			return profile;
		}
	}
}

namespace SpExec.Common.Profiles.Delivery
{
	public abstract class EMailProfileBase : ProfileBase
	{
		/// <summary>
		/// The profile's SMTP settings as XML (/NewDataSet/tblPOPSMTPSettings rows).
		/// </summary>
		public string SpecialSettingString { get; set; }
	}

	public class SMTPProfile : EMailProfileBase
	{
	}
}
