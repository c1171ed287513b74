/*
 * Configuration section, read through XML serialization, that holds a performance counter scope
 * and a list of named on/off switches. IsEnabled answers whether a counter set is switched on.
 */
using VALRELIO.Runtime.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    [Serializable]
    [XmlRoot(SectionUtil.DIAGNOSTICS_SECTION, Namespace = VALRELIOConfigurationConstants.XsdNamespace600)]
    [Section(SectionUtil.DIAGNOSTICS_SECTION)]
    public class DiagnosticsSection : VALRELIOConfigurationSection
    {
        private PerformanceCounterScope _scope;
        private List<SwitchElement> _switches;

        public override string SectionName
        {
            get { return SectionUtil.DIAGNOSTICS_SECTION; }
        }

        [XmlElement("scope")]
        public PerformanceCounterScope Scope
        {
            get { return _scope; }
            set { _scope = value; }
        }

        [XmlArray("switches")]
        [XmlArrayItem("switch")]
        public List<SwitchElement> Switches
        {
            get { return _switches; }
            set { _switches = value; }
        }

        /// <summary>
        /// Returns false when there are no switches or none has this name. With duplicate names
        /// only the first match counts, and names are compared with exact, case-sensitive string
        /// equality.
        /// </summary>
        public bool IsEnabled(string countersName)
        {
            if (_switches == null || _switches.Count == 0) return false;

            SwitchElement sw = _switches.FirstOrDefault(e => e.CountersName == countersName);

            return sw != null && sw.Enabled;
        }
    }

    /// <summary>
    /// One entry of the switches list, mapped from a switch element with countersName and enabled
    /// children.
    /// </summary>
    [XmlType("switch")]
    public class SwitchElement
    {
        private string _countersName;
        private bool _enabled;

        [XmlElement("countersName")]
        public string CountersName
        {
            get { return _countersName; }
            set { _countersName = value; }
        }

        [XmlElement("enabled")]
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}
