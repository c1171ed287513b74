/*
 * An attribute that tags a configuration section class with its section name, readable through
 * SectionName.
 */
using System;

namespace VALRELIO.Runtime.Config
{
    public class SectionAttribute : Attribute
    {
        private string _sectionName;

        public SectionAttribute(string sectionName)
        {
            this._sectionName = sectionName;
        }

        public string SectionName
        {
            get { return _sectionName; }
        }
    }
}
