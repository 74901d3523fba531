/*
 * Two subclasses that add nothing but a distinct type to TableScriptXpath, marking which XPath
 * pair locates create scripts and which locates init scripts.
 */
namespace TELLERA.Components.Database
{
    /// <summary>
    /// Defines the DB create if not exist 
    /// </summary>
    public class TableCreatorScriptXpath : TableScriptXpath
    {
        public TableCreatorScriptXpath(string xpathtotable, string xpathtowhentoExecute)
            : base(xpathtotable, xpathtowhentoExecute)
        {
        }
    }

    public class TableInitScriptXpath : TableScriptXpath
    {
        public TableInitScriptXpath(string xpathtotable, string xpathtowhentoExecute)
            : base(xpathtotable, xpathtowhentoExecute)
        {
        }
    }
}
