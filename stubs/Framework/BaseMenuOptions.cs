// Stand-in for the maker's base of a program's menu options: the option's key and the parameters the
// suite's menu passes after it.
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.WinForms.Common
{
    public abstract class BaseMenuOptions
    {
        protected List<string> m_ParameterList = new List<string>();

        protected BaseMenuOptions(string OptionKey)
        {
            OptionKeys = OptionKey;
        }

        public string OptionKeys { get; }

        public List<string> ParameterList
        {
            get { return m_ParameterList; }
            set { m_ParameterList = value; }
        }

        public abstract void PerformOption();
    }
}
