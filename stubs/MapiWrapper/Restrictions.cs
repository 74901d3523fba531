// Part of the MapiWrapper stand-in (see MapiWrapper.cs): the restriction relations that
// Folder.AddRestriction takes, and a message's properties read as one row. CalendarFolder (022)
// calls both.
using System;
using System.Linq;

namespace MapiWrapper
{
    public enum RelOp : uint
    {
        RES_LT = 0, RES_LE = 1, RES_GT = 2, RES_GE = 3, RES_EQ = 4, RES_NE = 5,
    }

    public partial interface IMapiMessage
    {
        IRow GetProperties(Array propTags);
    }

    public partial class MapiMessage
    {
        public IRow GetProperties(Array propTags) { return new Row(propTags.Cast<object>().Select(GetProperty).ToArray()); }
    }
}
