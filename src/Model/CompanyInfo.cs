/*
 * Holds a company name and a logo file name, each property reading and writing its own private
 * field with no checks.
 */
using System;
using GenLib.Serialization;
using GenLib.Utils;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class CompanyInfo
    {
        public string CompanyName
        {
            get { return m_companyName; }
            set { m_companyName = value; }
        }
        private string m_companyName;

        public string LogoFilename
        {
            get { return m_logoFilename; }
            set { m_logoFilename = value; }
        }
        private string m_logoFilename;
    }
}
