/*
 * Configuration list section of numbered modules, each with a name and a data string, plus a
 * lookup by number.
 */
using System;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
	/// <summary>
	/// Modules 配置段
	/// </summary>
	[Serializable]
	[Section("modules")]
	[XmlRoot("modules", Namespace = "http://www.braletor.com/valrelio/6.0/xsd")]
    public class ModulesConfig : VALRELIOConfigurationListSection<ModuleItemConfig>
	{
		public override string SectionName
		{
			get { return "modules"; }
		}

		/// <summary>
		/// Linear scan over the list that returns the first module whose number matches, or null
		/// when none does; duplicate numbers hide later entries.
		/// </summary>
		public ModuleItemConfig GetModule(Int32 number)
		{
			foreach (ModuleItemConfig item in this)
			{
				if (item.Number == number)
				{
					return item;
				}
			}
			return null;
		}
	}

	[XmlType("module")]
	public class ModuleItemConfig
	{
		[XmlElement("number")]
		public Int32 Number { get; set; }

        [XmlElement("moduleName")]
		public String ModuleName { get; set; }

		[XmlElement("data")]
        public String Data { get; set; }
	}
}
