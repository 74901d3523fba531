// Part of the EWS Managed API stand-in (see MailStore.cs): the enumerations the project uses.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013, Exchange2013_SP1 }

    [Flags]
    public enum TraceFlags
    {
        None = 0, EwsRequest = 1, EwsResponse = 2, EwsResponseHttpHeaders = 4, AutodiscoverRequest = 8,
        AutodiscoverResponse = 16, AutodiscoverResponseHttpHeaders = 32, AutodiscoverConfiguration = 64,
        DebugMessage = 128, EwsRequestHttpHeaders = 256, AutodiscoverRequestHttpHeaders = 512, All = 1023
    }

    public enum MapiPropertyType
    {
        ApplicationTime, ApplicationTimeArray, Binary, BinaryArray, Boolean, CLSID, CLSIDArray, Currency, CurrencyArray,
        Double, DoubleArray, Error, Float, Integer, IntegerArray, Long, LongArray, Null, Object, ObjectArray, Short,
        ShortArray, SystemTime, SystemTimeArray, String, StringArray
    }

    public enum DefaultExtendedPropertySet { Meeting, Appointment, Common, PublicStrings, Address, InternetHeaders, CalendarAssistant, UnifiedMessaging, Task }

    public enum WellKnownFolderName { Calendar, Contacts, DeletedItems, Drafts, Inbox, Outbox, SentItems, MsgFolderRoot, Root, Conversations }

    public enum LogicalOperator { And, Or }
    public enum SortDirection { Ascending, Descending }
    public enum ItemTraversal { Shallow, SoftDeleted, Associated }
    public enum FolderTraversal { Shallow, Deep, SoftDeleted }
    public enum ConflictResolutionMode { NeverOverwrite, AutoResolve, AlwaysOverwrite }
    public enum BasePropertySet { IdOnly, FirstClassProperties }
    public enum ServiceResult { Success, Warning, Error }
    public enum IdFormat { EwsLegacyId, EwsId, EntryId, HexEntryId, StoreId, OwaId }
    public enum BodyType { HTML, Text }
    public enum ChangeType { Create, Update, Delete, ReadFlagChange }
    public enum SyncFolderItemsScope { NormalItems, NormalAndAssociatedItems }
}
