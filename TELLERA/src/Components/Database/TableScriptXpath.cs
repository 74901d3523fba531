/*
 * Base for the pair of XPath expressions that locate a table script and its execution condition in
 * the settings file. The table name is derived from the script path.
 */
namespace TELLERA.Components.Database
{
    public abstract class TableScriptXpath
    {
        #region Properties
        public string XPathToTable { get; set; }
        public string XPathtoWhenToExecute { get; set; }
        #endregion

        #region Methods
        protected TableScriptXpath(string xpathtotable, string xpathtowhentoExecute) 
        { 
            this.XPathToTable = xpathtotable; 
            this.XPathtoWhenToExecute = xpathtowhentoExecute; 
        }

        public string TableName
        {
            get
            {
                string name = string.Empty;
                // Takes the text after the last '/', so ".../tablescripts/Contacts" gives
                // "Contacts"; a path without '/' gives an empty string.
                int i = this.XPathToTable.LastIndexOf('/');
                if (-1 != i)
                {
                    name = this.XPathToTable.Substring(i + 1, this.XPathToTable.Length - (i + 1));
                }
                return name;
            }
        }
        #endregion
    }
}
