// Stand-in for the platform's LORVAVEX.MINETRA.WinForms.Common library: the base of a program's menu
// options. The platform shell creates the options with the option key, sets ParameterList and calls PerformOption.
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.WinForms.Common
{
    public abstract class BaseMenuOptions
    {
        protected List<string> m_ParameterList;

        public BaseMenuOptions(string OptionKey)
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
